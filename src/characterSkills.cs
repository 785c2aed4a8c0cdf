/*
 * Applies short-lived skill effects to the ball and players of the match held by the game
 * component, choosing the skill by name at run time. game passes a sprite name and a side flag to
 * detectGameCharacter, which uses reflection to find the public method of that name and invoke it
 * with one bool. Each skill changes ball physics, player speed, scale, sprite or target through
 * game's getters, and some attach a particle prefab through attachEffect. No skill undoes itself;
 * game.resetAfterSkillToNormalEnviroment restores the defaults. Start must run before any skill,
 * because it caches game and the ball body.
 */
using UnityEngine;
using System.Reflection;

public class characterSkills : MonoBehaviour
{

    /// <summary>
    /// Found through the scene object named "Game" in Start; every player and ball reference comes
    /// from it.
    /// </summary>
    private game game;
    /// <summary>
    /// Read once in Start, so a later setRigidBodyBall call on game does not change this reference.
    /// </summary>
    private Rigidbody2D rbball;
    /// <summary>
    /// Reused one-slot argument array; detectGameCharacter overwrites slot 0 on each call, so every
    /// method it invokes must take exactly one bool.
    /// </summary>
    private object[] parameters;
    // Use this for initialization
    void Start()
    {
        parameters = new object[1];
        game = GameObject.Find("Game").GetComponent<game>();
        rbball = game.getRigidBodyBall();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //speed
    public void mobie1(bool p2 = false)
    {
        // Looks up the clone by name so that calling the skill again while it is active does not
        // add a second fire effect.
        if (!GameObject.Find("FireEffect(Clone)"))
        {
            attachEffect("FireEffect", game.getBall());
        }
        // Ball gravity becomes 5; the reset puts back game's serialized gravityScaleBall.
        rbball.gravityScale = 5;

    }

    //slow
    public void mobie2(bool p2 = false)
    {
        // The bot casts with p2 true, so the slow lands on player1; player1 casts with false, so
        // it lands on the bot.
        if (p2)
        {
            var hasEffect = GameObject.Find("player1").transform.Find("FrostEffect(Clone)");
            if (!hasEffect)
            {
                attachEffect("FrostEffect", game.getPlayer1());
            }
            // 3 and 20000 stay in force until the reset sets 10 and 50000.
            game.getPlayer1().GetComponent<playerMovement>().setMovementSpeed(3);
            game.getPlayer1().GetComponent<playerMovement>().setJumpForce(20000);
        }
        else
        {
            var hasEffect = GameObject.Find("playerBot").transform.Find("FrostEffect(Clone)");
            if (!hasEffect)
            {
                attachEffect("FrostEffect", game.getPlayerBot());
            }
            // The bot drops to 0.3 and 2000 from the reset values of 4 and 20000.
            game.getPlayerBot().GetComponent<playerAI>().setMovementSpeed(0.3f);
            game.getPlayerBot().GetComponent<playerAI>().setJumpForce(2000);
        }
    }

    //jump
    public void mobie3(bool p2 = false)
    {
        // The ball can then move only vertically; the reset sets constraints back to None.
        rbball.constraints = RigidbodyConstraints2D.FreezePositionX;
    }

    //split
    public void mobie4(bool p2 = false)
    {
        // The ball can then move only horizontally until the reset clears the constraints.
        rbball.constraints = RigidbodyConstraints2D.FreezePositionY;
    }

    //freeze
    public void mobie5(bool p2 = false)
    {
        // Freeze ball in air
        rbball.isKinematic = true;
        // Kinematic with zero velocity holds the ball in place; the reset sets isKinematic back to
        // false.
        rbball.velocity = Vector2.zero;
    }

    //broke
    public void mobie6(bool p2 = false)
    {
        if (p2)
        {
            // Pins player1 and shows the egg sprite; the reset restores FreezeRotation only and
            // the sprite saved in spriteToChooseP1.
            game.getPlayer1().GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
            game.getPlayer1().GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/ExtrasMobies/egg");
        }
        else
        {

            // Same effect on the bot; the reset restores spriteToChooseP2.
            game.getPlayerBot().GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
            game.getPlayerBot().GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/ExtrasMobies/egg");
        }
    }

    //happy
    public void mobie7(bool p2 = false)
    {
        if (p2)
        {
            // A negative X scale mirrors the sprite; the reset sets the default scale again.
            var scale = new Vector2(-0.03f, 0.07f);
            game.getPlayer1().transform.localScale = scale;
        }
        else
        {
            var scale = new Vector2(-0.03f, 0.07f);
            game.getPlayerBot().transform.localScale = scale;
        }

    }

    //big head
    public void mobie8(bool p2 = false)
    {
        // Here p2 true scales the bot and false scales player1, the reverse of the slow skill's
        // targeting.
        var scale = new Vector2(0.3f, 0.42f);
        if (p2)
        {
            game.getPlayerBot().transform.localScale = scale;
        }
        else
        {
            game.getPlayer1().transform.localScale = scale;
        }
    }

    //jumper
    public void mobie9(bool p2 = false)
    {
        // p2 true speeds up the bot to 8; false speeds up player1 to 30.
        if (p2)
        {
            game.getPlayerBot().GetComponent<playerAI>().setMovementSpeed(8f);
        }
        else
        {
            game.getPlayer1().GetComponent<playerMovement>().setMovementSpeed(30f);
        }
    }

    //attack
    public void mobie10(bool p2 = false)
    {
        if (p2)
        {
            // Marks player1 enchanted, points its target at the bot's transform and tags the bot
            // with a cookie effect.
            game.getPlayer1().GetComponent<playerMovement>().playerEnchanted = true;
            game.getPlayer1().GetComponent<playerMovement>().setTarget(game.getPlayerBot().transform);
            var hasEffect = GameObject.Find("playerBot").transform.Find("CookieEffect(Clone)");
            if (!hasEffect)
            {
                attachEffect("CookieEffect", game.getPlayerBot());
            }
        }
        else
        {
            // Points the bot's target at player1 and tags player1 with the cookie effect.
            game.getPlayerBot().GetComponent<playerAI>().setTarget(game.getPlayer1().transform);
            var hasEffect = GameObject.Find("player1").transform.Find("CookieEffect(Clone)");
            if (!hasEffect)
            {
                attachEffect("CookieEffect", game.getPlayer1());
            }
        }
    }

    //despair
    public void mobie11(bool p2 = false) { }

    //smile
    public void mobie12(bool p2 = false) { }

    //suffering
    public void mobie13(bool p2 = false) { }

    /// <summary>
    /// GetMethod finds a public method matching the name exactly, so a sprite named "mobie5" with
    /// player2 true runs mobie5(true). If no method has that name, methodInfo is null and Invoke
    /// throws.
    /// </summary>
    public void detectGameCharacter(string name, bool player2)
    {
        parameters[0] = player2;
        MethodInfo methodInfo = this.GetType().GetMethod(name);
        methodInfo.Invoke(this, parameters);
    }

    /// <summary>
    /// Instantiate gives the copy a "(Clone)" suffix, which the name lookups in this class and in
    /// game's reset depend on.
    /// </summary>
    public void attachEffect(string name, GameObject who)
    {
        var instantiatedObject = Instantiate(Resources.Load("Prefabs/" + name)) as GameObject;
        // Parenting before setting localScale makes the scale of 1 relative to who, and the effect
        // then follows who as it moves.
        instantiatedObject.transform.parent = who.transform;
        instantiatedObject.transform.localScale = new Vector3(1, 1, 1);
        instantiatedObject.transform.position = who.transform.position;
    }
}
