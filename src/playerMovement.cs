/*
 * Moves the player along x each frame from the Horizontal stick axis, or toward target while
 * playerEnchanted is set, and applies an upward force on the frame Jump is pressed. isFreeze skips
 * the whole update. target must be set through setTarget before enchantment, since that branch
 * reads its position.
 */
using UnityEngine;

public class playerMovement : MonoBehaviour
{

    public static Transform defaultTarget;
    public bool playerEnchanted = false;
    [SerializeField] private float movementSpeed = 10;
    [SerializeField] private float jumpForce = 50000;
    [SerializeField] private Transform target;
    [SerializeField] private bool isFreeze = false;

    // Update is called once per frame
    void Update()
    {
        if (isFreeze)
        {
            return;
        }

        float direction = CnControls.CnInputManager.GetAxis("Horizontal");
        if (playerEnchanted)
        {
            //enchanted by an attack: walk to the target instead of following the stick
            direction = System.Math.Sign(target.position.x - transform.position.x);
        }
        // Movement is in local space and scaled by deltaTime: axis 1 at speed 10 over 1/60 s moves
        // about 0.167 units.
        transform.localPosition += new Vector3(direction * movementSpeed * Time.deltaTime, 0, 0);

        // Unlike the bot, there is no velocity check, so every press adds the force, even in
        // mid-air.
        if (CnControls.CnInputManager.GetButtonDown("Jump"))
        {
            GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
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
