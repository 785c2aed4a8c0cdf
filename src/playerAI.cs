/*
 * Each frame, moves the bot toward its target along x at a fixed speed, and pushes it upward while
 * the target is higher and the bot is not rising. Start copies defaultTarget into target, and
 * setTarget can replace it later. While isFreeze is set, Update does nothing.
 */
using UnityEngine;

public class playerAI : MonoBehaviour
{

    //the ball, set in the scene
    public Transform defaultTarget;
    [SerializeField] private float movementSpeed = 4;
    [SerializeField] private float jumpForce = 20000;
    [SerializeField] private Transform target;
    [SerializeField] private bool isFreeze = false;

    // Use this for initialization
    void Start()
    {
        target = defaultTarget;
    }

    // Update is called once per frame
    void Update()
    {
        if (isFreeze)
        {
            return;
        }

        Vector3 position = transform.position;
        // Sign gives -1, 0 or 1, so speed does not grow with distance: at 4 units/s and 1/60 s the
        // bot steps about 0.067 units.
        float direction = System.Math.Sign(target.position.x - position.x);
        transform.localPosition += new Vector3(direction * movementSpeed * Time.deltaTime, 0, 0);

        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // The jump force is added only while the bot is not rising, and it is added again on every
        // such frame.
        if (target.position.y > position.y && rb.velocity.y <= 0)
        {
            rb.AddForce(new Vector2(0, jumpForce));
        }
    }

    public void setMovementSpeed(float speed)
    {
        this.movementSpeed = speed;
    }
    public void setJumpForce(float force)
    {
        this.jumpForce = force;
    }
    public void setTarget(Transform t)
    {
        this.target = t;
    }
    public void setIsFreeze(bool freeze)
    {
        this.isFreeze = freeze;
    }
}
