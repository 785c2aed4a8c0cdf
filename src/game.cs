/*
 * Runs a ball match between player1 and either the AI-driven playerBot or a Photon-spawned
 * player2. The presence of the PlayerPrefs key choosenMobieP2 selects the online mode. Start sets
 * up names and sprites, then resetPositions freezes everyone and places them, and the Countdown
 * coroutine releases them and enables powers. Each frame, Update refills the power sliders, resets
 * on an out-of-bounds ball, drains power while a skill runs, fires player skills through
 * characterSkills by sprite name, and checks goals. Three goals win a round and one round ends the
 * match, adjusting stored money. resetAfterSkillToNormalEnviroment undoes every skill effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


public class game : Photon.PunBehaviour
{

    [SerializeField] private Text p1;
    [SerializeField] private Text p1Score;
    [SerializeField] private Text p2;
    [SerializeField] private Text p2Score;
    [SerializeField] private GameObject player1;
    /// <summary>
    /// Assigned only in multiplayer, by CountdownUntilMP once the networked clone appears.
    /// </summary>
    private GameObject player2;
    [SerializeField] private GameObject playerBot;
    [SerializeField] private GameObject ball;
    [SerializeField] private Rigidbody2D ballRigidBody;
    [SerializeField] private Text pointScore;
    /// <summary>
    /// Gravity the ball returns to after any skill; the fire skill sets 5.
    /// </summary>
    [SerializeField] private float gravityScaleBall = 0;
    /// <summary>
    /// Power bars: fillPower adds 0.1 per frame, and an active skill subtracts powerCost per frame.
    /// </summary>
    [SerializeField] private Slider powerP1;
    [SerializeField] private Slider powerP2;
    /// <summary>
    /// While true, that side's bar does not refill and usingPower drains it instead.
    /// </summary>
    private bool isUsingPowerP1 = false;
    private bool isUsingPowerP2 = false;
    /// <summary>
    /// False during countdowns, so neither side can start a skill before play resumes.
    /// </summary>
    private bool enablePower = false;
    /// <summary>
    /// Round wins; a value of 1 ends the match in checkScore.
    /// </summary>
    private int matchPointsP1;
    private int matchPointsP2;
    /// <summary>
    /// Coins won or lost per match, also printed on the end screen.
    /// </summary>
    private int defaultMoney = 5;
    /// <summary>
    /// Minimum power needed to start a skill, and the amount drained each frame while it runs.
    /// </summary>
    private float powerCost = 0.5f;
    //get a random background for our match
    [SerializeField] private Sprite[] sprites;
    private SpriteRenderer spriteRenderer;

    //scale for resetting
    private float scaleDefaultX = 0.1f;
    /// <summary>
    /// Player1 uses these values as they are; the bot uses a negated X so it faces the other way.
    /// </summary>
    private float scaleDefaultY = 0.14f;
    /// <summary>
    /// Shared by scoreP1 and scoreP2; each one parses its own Text into it first, so neither side's
    /// count leaks into the other's.
    /// </summary>
    private int currentScore;

    private characterSkills cs;
    /// <summary>
    /// powerP2 must reach this value before botUsePower fires a bot skill.
    /// </summary>
    private float defaultStartUsingBotPower = 30;

    //start sprite mobies
    //saving sprite renderers while start
    private bool readyMatch = false;
    /// <summary>
    /// Sprites the reset puts back on each side, which undoes sprite swaps such as the egg.
    /// </summary>
    public Sprite spriteToChooseP1;
    public Sprite spriteToChooseP2;


    /// <summary>
    /// Runs as a coroutine so the multiplayer branch can wait for readyMatch before the shared
    /// setup below.
    /// </summary>
    IEnumerator Start()
    {
        // Absence of the key means single player against playerBot.
        if (!PlayerPrefs.HasKey("choosenMobieP2"))
        {
            spriteToChooseP1 = player1.GetComponent<SpriteRenderer>().sprite;
            spriteToChooseP2 = playerBot.GetComponent<SpriteRenderer>().sprite;

            // Removes every character except digits, spaces and hyphens, so a sprite named
            // "mobie12" becomes "12" and int.Parse yields 12; a name without digits makes
            // int.Parse throw.
            Regex rgx = new Regex("[^0-9 -]");
            string numberP1 = player1.GetComponent<SpriteRenderer>().sprite.name;
            string numberP2 = playerBot.GetComponent<SpriteRenderer>().sprite.name;

            numberP1 = rgx.Replace(numberP1, string.Empty);
            numberP2 = rgx.Replace(numberP2, string.Empty);

            GameObject.Find("p1").GetComponent<Text>().text = utils.getMobieNameByNumber(int.Parse(numberP1)) + ":";
            GameObject.Find("p2").GetComponent<Text>().text = utils.getMobieNameByNumber(int.Parse(numberP2)) + ":";

            Destroy(player2);
        }
        else
        {

            // Only the non-master client spawns its player, 5 units up, through the network.
            if (!PhotonNetwork.isMasterClient)
                PhotonNetwork.Instantiate("player2", Vector3.up * 5, Quaternion.identity, 0);

            StartCoroutine(CountdownUntilMP());

            // Checks once per frame until CountdownUntilMP sets readyMatch.
            while (!readyMatch)
            {
                //checking ready to play!
                yield return null;
            }
            spriteToChooseP1 = player1.GetComponent<SpriteRenderer>().sprite;

        }

        resetPositions();

        // Added at run time; its own Start later finds this object by the name "Game".
        cs = this.gameObject.AddComponent<characterSkills>();


        changeBackground();

        p1Score.text = "0";
        p2Score.text = "0";
        currentScore = 0;

    }

    void Update()
    {
        // Only single player has a bot that spends power on its own.
        if (!PlayerPrefs.HasKey("choosenMobieP2"))
            botUsePower();

        fillPower();
        checkIfBallIsOutOfMap();
        usingPower();
        callCurrentUsedCharacter();
        checkScore();
    }


    public void scoreP1()
    {
        // TryParse leaves 0 if the text is not a number; for example, "2" becomes 3 before the
        // positions reset.
        int.TryParse(p1Score.text, out currentScore);
        currentScore++;
        p1Score.text = currentScore.ToString();
        resetPositions();
    }

    public void scoreP2()
    {
        int.TryParse(p2Score.text, out currentScore);
        currentScore++;
        p2Score.text = currentScore.ToString();
        resetPositions();
    }

    public void checkScore()
    {
        // At 3 goals, one side earns a round point and both goal counts go back to "0".
        if (p1Score.text == "3")
        {
            matchPointsP1++;
            p1Score.text = "0";
            p2Score.text = "0";

        }

        if (p2Score.text == "3")
        {
            matchPointsP2++;
            p1Score.text = "0";
            p2Score.text = "0";

        }

        if (matchPointsP1 == 1)
        {
            if (PlayerPrefs.HasKey("money"))
            {
                // A win adds defaultMoney, for example 7 + 5 = 12, or stores 5 if no balance
                // exists yet.
                PlayerPrefs.SetInt("money", (PlayerPrefs.GetInt("money") + defaultMoney));
            }
            else
            {
                PlayerPrefs.SetInt("money", defaultMoney);
            }

            this.endGame("You Win !", "+");

            // Removing the key makes later mode checks treat the game as single player.
            PlayerPrefs.DeleteKey("choosenMobieP2");
        }


        if (matchPointsP2 == 1)
        {
            if (PlayerPrefs.HasKey("money"))
            {
                // A loss subtracts defaultMoney but never goes below 0 (3 − 5 stores 0); a missing
                // key or a balance of 0 is left untouched.
                if (PlayerPrefs.GetInt("money") > 0)
                {
                    int calcMoney = PlayerPrefs.GetInt("money") - defaultMoney;
                    if(calcMoney < 0){
                        PlayerPrefs.SetInt("money",0);
                    }else{
                         PlayerPrefs.SetInt("money", calcMoney);
                    }
                    
                }  
            }

            this.endGame("You Loose", "-");

            PlayerPrefs.DeleteKey("choosenMobieP2");
        }

    }

    public void resetPositions()
    {
        // Skill effects and power flags are cleared first, so nothing stays active through the
        // countdown.
        resetAfterSkillToNormalEnviroment();

        isUsingPowerP2 = false;
        isUsingPowerP1 = false;
        enablePower = false;

        Vector3 player1DefPos = new Vector3(-2.08f, -2.43f, 0f);
        Vector3 playerBotDefPos = new Vector3(2f, -2.42f, 0f);
        Vector3 defaultBallPosition = new Vector3(-18.57f, -3.64f, 0f);

        player1.GetComponent<playerMovement>().setIsFreeze(true);

        if (!PlayerPrefs.HasKey("choosenMobieP2"))
        {
            playerBot.GetComponent<playerAI>().setIsFreeze(true);
            playerBot.transform.localPosition = playerBotDefPos;
        }
        else
        {
            player2.GetComponent<playerMovement>().setIsFreeze(true);
            player2.transform.localPosition = playerBotDefPos;
        }
        // A kinematic ball with zero velocity stays put at its start point until Countdown
        // releases it.
        ballRigidBody.isKinematic = true;
        ballRigidBody.velocity = Vector2.zero;
        player1.transform.localPosition = player1DefPos;
        ball.transform.localPosition = defaultBallPosition;

        // Play resumes only when this coroutine finishes.
        StartCoroutine(Countdown());

    }

    /// <summary>
    /// Shows 3, 2, 1 for one second each, then unfreezes the players and ball and enables powers.
    /// </summary>
    IEnumerator Countdown()
    {

        for (int i = 3; i > 0; i--)
        {
            pointScore.text = i.ToString();
            yield return new WaitForSeconds(1);
        }


        player1.GetComponent<playerMovement>().setIsFreeze(false);
        if (!PlayerPrefs.HasKey("choosenMobieP2"))
        {
            playerBot.GetComponent<playerAI>().setIsFreeze(false);
        }
        else
        {
            player2.GetComponent<playerMovement>().setIsFreeze(false);
        }

        ballRigidBody.isKinematic = false;
        pointScore.text = "";

        enablePower = true;
    }

    // this one is for multiplayer countdown
    IEnumerator CountdownUntilMP()
    {
        freezeEverything();

        // Runs while i ≤ 10 or the clone is missing, so it waits without limit for the clone. Once
        // the clone is found, i becomes 10, the step makes it 11, and the loop exits after one
        // more second.
        for (int i = 0; i <= 10 || !GameObject.Find("player2(Clone)"); i++)
        {
            if (GameObject.Find("player2(Clone)"))
            {
                i = 10;
            }
            yield return new WaitForSeconds(1);
        }

        // The rename lets later Find("player2") calls locate the clone; parenting to bg1 makes
        // localPosition in resetPositions relative to it.
        GameObject.Find("player2(Clone)").name = "player2";
        player2 = GameObject.Find("player2");
        player2.transform.parent = GameObject.Find("bg1").transform;
        //sprites choosen for start color
        switchCharacterSprites();

        // Multiplayer has no bot. The `if (playerBot)` checks in the reset rely on Unity treating
        // a destroyed object as false.
        Destroy(GameObject.Find("playerBot"));

        //start the match
        readyMatch = true;
        unFreezeEverything();
    }

    private void changeBackground()
    {
        spriteRenderer = GameObject.FindGameObjectWithTag("bg").GetComponent<SpriteRenderer>();
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length − 1 can
        // be chosen.
        spriteRenderer.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
    }

    public void callCurrentUsedCharacter()
    {

        if (enablePower)
        {

            if (CnControls.CnInputManager.GetButtonDown("Fire1"))
            {
                // The sprite name picks the skill, so a sprite named "mobie2" calls mobie2(false).
                if (getPowerP1() >= powerCost)
                {
                    isUsingPowerP1 = true;
                    cs.detectGameCharacter(player1.GetComponent<SpriteRenderer>().sprite.name, false);
                }
            }

            // Releasing the button ends player1's skill at once, even if power remains.
            if (CnControls.CnInputManager.GetButtonUp("Fire1"))
            {
                resetAfterSkillToNormalEnviroment();
                isUsingPowerP1 = false;
            }

        }

    }

    public void resetAfterSkillToNormalEnviroment()
    {
        ballRigidBody.gravityScale = gravityScaleBall;
        ballRigidBody.constraints = RigidbodyConstraints2D.None;
        if (playerBot)
        {
            // Setting None and then FreezeRotation leaves only rotation locked, which clears the
            // full freeze from the egg skill.
            playerBot.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            playerBot.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        player1.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        player1.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;

        // Find returns one match, so each call destroys at most one effect of each kind.
        if (GameObject.Find("FireEffect(Clone)"))
        {
            Destroy(GameObject.Find("FireEffect(Clone)"));
        }

        if (GameObject.Find("FrostEffect(Clone)"))
        {
            Destroy(GameObject.Find("FrostEffect(Clone)"));
        }

        if (GameObject.Find("CookieEffect(Clone)"))
        {
            Destroy(GameObject.Find("CookieEffect(Clone)"));
        }
        // Default speeds and jump forces that the slow and speed skills override.
        player1.GetComponent<playerMovement>().setMovementSpeed(10);
        player1.GetComponent<playerMovement>().setJumpForce(50000);
        if (playerBot)
        {
            playerBot.GetComponent<playerAI>().setMovementSpeed(4);
            playerBot.GetComponent<playerAI>().setJumpForce(20000);
        }

        ballRigidBody.isKinematic = false;

        if (playerBot)
            playerBot.GetComponent<SpriteRenderer>().sprite = spriteToChooseP2;
        player1.GetComponent<SpriteRenderer>().sprite = spriteToChooseP1;

        var scaleReversed = new Vector2(scaleDefaultX * -1, scaleDefaultY);
        if (playerBot)
            playerBot.transform.localScale = scaleReversed;
        var scaleDefault = new Vector2(scaleDefaultX, scaleDefaultY);
        player1.transform.localScale = scaleDefault;

        if (playerBot)
            playerBot.GetComponent<playerAI>().setTarget(playerBot.GetComponent<playerAI>().defaultTarget);

        // Player1 takes a static default target, while the bot reads a field on its own playerAI.
        player1.GetComponent<playerMovement>().setTarget(playerMovement.defaultTarget);
        player1.GetComponent<playerMovement>().playerEnchanted = false;

    }

    public void fillPower()
    {
        if (!isUsingPowerP1)
        {
            // Adds 0.1 per frame, so the refill rate follows the frame rate; the Slider clamps the
            // value to its range.
            powerP1.value = powerP1.value + 0.1f;
        }
        if (!isUsingPowerP2)
        {
            powerP2.value = powerP2.value + 0.1f;
        }

    }

    public void usingPower()
    {
        // If both sides are active, only player1 drains this frame.
        if (isUsingPowerP1 || isUsingPowerP2)
        {
            if (isUsingPowerP1)
            {
                subtractPowerP1(powerCost);
                // For example, 1.2 drops to 0.7 and then to 0.2; 0.2 ≤ 0.5, so the skill ends on
                // the second frame.
                if (getPowerP1() <= powerCost)
                {
                    resetAfterSkillToNormalEnviroment();
                    isUsingPowerP1 = false;
                }
            }
            else
            {
                subtractPowerP2(powerCost);
                if (getPowerP2() <= powerCost)
                {
                    resetAfterSkillToNormalEnviroment();
                    isUsingPowerP2 = false;
                }
            }

        }
    }

    public void endGame(string resultMessage, string moneySign)
    {
        utils.deleteAllGameObjects();
        // The "winorloose" and "result" texts looked up below are expected to come from this
        // prefab.
        var endGameView = Instantiate(Resources.Load("Scenes/EndGame")) as GameObject;
        endGameView.name = "EndGame";

        Text gameResult = GameObject.Find("winorloose").GetComponent<Text>();
        gameResult.text = resultMessage;

        Text result = GameObject.Find("result").GetComponent<Text>();
        // Shows the full defaultMoney even when a loss was clamped at 0.
        result.text = moneySign + defaultMoney + " Coins!";

        utils.checkScore("moneyValueEnd");

    }

    public void checkIfBallIsOutOfMap()
    {
        // A reset needs the ball outside the Y band (−10, 1) and also outside the X band (−15,
        // 10); (12, 2) resets, while (12, 0) does not.
        if (ballRigidBody.transform.localPosition.y >= 1 || ballRigidBody.transform.localPosition.y <= -10)
        {
            if (ballRigidBody.transform.localPosition.x >= 10 || ballRigidBody.transform.localPosition.x <= -15)
            {
                resetPositions();
            }
        }
    }

    public void botUsePower()
    {
        // Fires every frame while the bar stays at or above 30 and powers are enabled; once
        // isUsingPowerP2 is set, the bar stops refilling and usingPower drains it.
        if (powerP2.value >= defaultStartUsingBotPower)
        {
            if (enablePower)
            {
                isUsingPowerP2 = true;
                cs.detectGameCharacter(playerBot.GetComponent<SpriteRenderer>().sprite.name, true);
            }
        }
    }

    public void switchCharacterSprites()
    {
        if (PlayerPrefs.HasKey("choosenMobie") && PlayerPrefs.HasKey("choosenMobieP2"))
        {
            // The non-master client swaps the two keys, so on each client player1 and player2
            // receive opposite choices.
            if (PhotonNetwork.isMasterClient)
            {
                var currentPlayerSprite = GameObject.Find("player1").GetComponent<SpriteRenderer>();
                currentPlayerSprite.sprite = utils.getGivenCharacter(PlayerPrefs.GetString("choosenMobie"));

                var currentPlayerSpriteP2 = GameObject.Find("player2").GetComponent<SpriteRenderer>();
                currentPlayerSpriteP2.sprite = utils.getGivenCharacter(PlayerPrefs.GetString("choosenMobieP2"));
            }
            else
            {
                var currentPlayerSprite = GameObject.Find("player1").GetComponent<SpriteRenderer>();
                currentPlayerSprite.sprite = utils.getGivenCharacter(PlayerPrefs.GetString("choosenMobieP2"));

                var currentPlayerSpriteP2 = GameObject.Find("player2").GetComponent<SpriteRenderer>();
                currentPlayerSpriteP2.sprite = utils.getGivenCharacter(PlayerPrefs.GetString("choosenMobie"));
            }
        }
        else
        {
            Debug.Log("we dont have the characters sprites!");
        }
    }

    public void freezeEverything()
    {
        player1.GetComponent<playerMovement>().setIsFreeze(true);

        if (!PlayerPrefs.HasKey("choosenMobieP2"))
        {
            playerBot.GetComponent<playerAI>().setIsFreeze(true);
        }
        else if (GameObject.Find("player2"))
        {
            player2.GetComponent<playerMovement>().setIsFreeze(true);
        }
        ballRigidBody.isKinematic = true;
    }

    public void unFreezeEverything()
    {
        player1.GetComponent<playerMovement>().setIsFreeze(false);
        if (!PlayerPrefs.HasKey("choosenMobieP2"))
        {
            playerBot.GetComponent<playerAI>().setIsFreeze(false);
        }
        else if (GameObject.Find("player2"))
        {
            player2.GetComponent<playerMovement>().setIsFreeze(false);
        }
        ballRigidBody.isKinematic = false;

    }

    //some photon networking methods!
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The writing side sends the ball position; receivers overwrite their local ball body with
        // it.
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.SendNext(ballRigidBody.position);
        }
        else
        {
            // Network player, receive data
            this.ballRigidBody.position = (Vector2)stream.ReceiveNext();
        }
    }
    //some photon networking methods!

    //setters and getters
    public void setRigidBodyBall(Rigidbody2D rb)
    {
        // characterSkills keeps its own reference from Start, so a change here does not reach it.
        this.ballRigidBody = rb;
    }
    public Rigidbody2D getRigidBodyBall()
    {
        return ballRigidBody;
    }
    public GameObject getBall()
    {
        return ball;
    }
    public GameObject getPlayer1()
    {
        return player1;
    }
    public GameObject getPlayer2()
    {
        return player2;
    }
    public GameObject getPlayerBot()
    {
        return playerBot;
    }
    public float getPowerP1()
    {
        return this.powerP1.value;
    }
    public float getPowerP2()
    {
        return this.powerP2.value;
    }
    public void setPowerP1(float p1power)
    {
        this.powerP1.value = p1power;
    }
    public void setPowerP2(float p2power)
    {
        this.powerP2.value = p2power;
    }
    public void subtractPowerP1(float p1power)
    {
        this.powerP1.value -= p1power;
    }
    public void subtractPowerP2(float p2power)
    {
        this.powerP2.value -= p2power;
    }
    public void setDefaultMoney(int money)
    {
        this.defaultMoney = money;
    }
    public int getDefaultMoney()
    {
        return this.defaultMoney;
    }
    public void setIsUsingPowerP1(bool iup)
    {
        this.isUsingPowerP1 = iup;
    }
    public bool getIsUsingPowerP1()
    {
        return this.isUsingPowerP1;
    }
    public void setIsUsingPowerP2(bool iup)
    {
        this.isUsingPowerP2 = iup;
    }
    public bool getIsUsingPowerP2()
    {
        return this.isUsingPowerP2;
    }
    public void setEnablePower(bool ep)
    {
        this.enablePower = ep;
    }
    public bool getEnablePower()
    {
        return this.enablePower;
    }
    //setters and getters
}
