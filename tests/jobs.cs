using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the stand-ins hold one scene, PlayerPrefs and Input for all
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's jobs, run as the example runs them: its scenes and commands, and the stand-in's frames.
public class jobs
{
    /// <summary>
    /// xUnit builds a new jobs for every test, so this reset runs before each one. Without it,
    /// money, bought mobies, a master role or a held Fire1 from one test would carry into the next.
    /// </summary>
    public jobs()
    {
        PlayerPrefs.DeleteAll();
        PhotonNetwork.isMasterClient = false;
        run("release Fire1", "release Jump", "move 0");
    }

    [Fact]
    public void matchAgainstTheBotStartsAfterTheCountdown()
    {
        run("match mobie1 mobie2", "move 1", "wait 0.5");
        // The names are mobieNames entries 1 and 2 with a colon (mobie1 gives Speed, mobie2 gives
        // Slow), both scores start at 0, and pointScore reads 3 half a second in.
        Assert.Equal(new[] { "Speed:", "Slow:", "0", "0", "3" }, new[] { "p1", "p2", "p1Score", "p2Score", "pointScore" }.Select(text));
        Assert.StartsWith("background", sprite("bg1"));
        // Player1 is still at its start, -2.08, although "move 1" was given before the wait.
        Assert.Equal(new[] { -2.08f, 2f }, new[] { x("player1"), x("playerBot") });
        run("wait 1");
        Assert.Equal("2", text("pointScore"));
        run("wait 1");
        Assert.Equal("1", text("pointScore"));
        // Once pointScore is empty, player1 covers more than 9 units in 1.5 seconds and the bot
        // has left x = 2.
        Assert.True(moved("player1", "wait 1.5") > 9);
        Assert.True(x("playerBot") < 2);
        Assert.Equal("", text("pointScore"));
    }

    [Fact]
    public void goalCountsAndPutsEverythingBack()
    {
        run("match mobie1 mobie2", "wait 3.5", "move 1", "ball 3 -3", "wait 0.5");
        // The velocity is set just before the goal so that the check below can see the goal zero
        // it.
        body("ball").velocity = new Vector2(3, 4);
        run("goal 1");
        Assert.Equal("1", text("p1Score"));
        Assert.Equal(Vector2.zero, body("ball").velocity);
        // After the goal, player1, bot and ball are back at -2.08, 2 and -18.57, and the countdown
        // shows 3 again.
        Assert.Equal(new[] { -2.08f, 2f, -18.57f }, new[] { x("player1"), x("playerBot"), x("ball") });
        Assert.Equal("3", text("pointScore"));
    }

    [Fact]
    public void ballOffTheMapPutsEverythingBack()
    {
        run("match mobie1 mobie2", "wait 3.5", "ball 5 5", "wait 0.1");
        Assert.Equal(5f, x("ball"));
        // A ball at x = 5 stayed in play, but at x = 12 it is off the map and everything goes back
        // to its start.
        run("ball 12 5", "wait 0.1");
        Assert.Equal(new[] { 2f, -18.57f }, new[] { x("playerBot"), x("ball") });
        Assert.Equal("3", text("pointScore"));
    }

    [Fact]
    public void threeGoalsEndTheMatchWithCoins()
    {
        run("match mobie1 mobie2", "wait 0.1", "goal 1", "goal 1", "goal 1", "wait 0.1");
        Assert.Equal(new[] { "You Win !", "+5 Coins!", "5" }, new[] { "winorloose", "result", "moneyValueEnd" }.Select(text));
        PlayerPrefs.SetInt("money", 12);
        run("match mobie1 mobie2", "wait 0.1", "goal 2", "goal 2", "goal 2", "wait 0.1");
        // The first match starts from 0 coins and wins 5; the second starts from 12, loses 5 and
        // ends at 7.
        Assert.Equal(new[] { "You Loose", "-5 Coins!", "7" }, new[] { "winorloose", "result", "moneyValueEnd" }.Select(text));
    }

    [Fact]
    public void coinRules()
    {
        PlayerPrefs.SetInt("money", 3);
        run("match mobie1 mobie2", "wait 0.1", "goal 2", "goal 2", "goal 2", "wait 0.1");
        // With only 3 coins, a loss of 5 stops at 0 rather than going to -2.
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
        PlayerPrefs.SetInt("money", 9);
        run("menu", "click shop");
        Assert.Equal(9, PlayerPrefs.GetInt("money"));
        Assert.Null(GameObject.Find("MessageBox"));
        PlayerPrefs.SetInt("money", 10);
        // With mobies 2 to 13 all saved, a purchase with 10 coins still takes the coins and says
        // the mobie was already bought.
        for (int n = 2; n <= 13; n++)
        {
            PlayerPrefs.SetInt("mobie" + n, 1);
        }
        run("click shop");
        Assert.Equal("Oops :(", text("title"));
        Assert.StartsWith("You already buyed the mobie called ", text("message"));
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void shopSellsARandomMobie()
    {
        PlayerPrefs.SetInt("money", 15);
        run("menu");
        Assert.Equal("15", text("moneyValue"));
        run("click shop");
        // Range(2, 12) yields 2 to 13, and Single fails unless exactly one of those keys was
        // saved. 15 coins drop to 5, so a purchase costs 10.
        int bought = Enumerable.Range(2, 12).Single(n => PlayerPrefs.HasKey("mobie" + n));
        Assert.Equal("Yaaay :D", text("title"));
        Assert.Equal("Congratulations you obtained the Mobie called " + utils.getMobieNameByNumber(bought) + "!", text("message"));
        Assert.Equal(5, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void fire1RunsPlayer1sPowerWhileItsBarLasts()
    {
        run("match mobie5 mobie2", "wait 3.5");
        GameObject.Find("Game").GetComponent<game>().setPowerP1(0);
        run("press Fire1", "wait 0.1", "release Fire1", "wait 1");
        // After setPowerP1(0), the first press leaves the ball free. A second press a second later
        // freezes it, zeroes its velocity and lowers the bar, and letting go frees it.
        Assert.False(body("ball").isKinematic);
        var powerP1 = GameObject.Find("powerP1").GetComponent<Slider>();
        float before = powerP1.value;
        body("ball").velocity = new Vector2(3, 4);
        run("press Fire1", "wait 0.1");
        Assert.True(body("ball").isKinematic);
        Assert.Equal(Vector2.zero, body("ball").velocity);
        Assert.True(powerP1.value < before);
        run("release Fire1", "wait 0.1");
        Assert.False(body("ball").isKinematic);
    }

    [Fact]
    public void powerBarsFillATenthAFrameUpToTheirTop()
    {
        run("match mobie1 mobie2", "wait 0.1");
        // After one "wait 0.1" the bar reads 0.6 to three decimals, and ten seconds later it rests
        // at 30.
        Assert.Equal(0.6f, GameObject.Find("powerP1").GetComponent<Slider>().value, 3);
        run("wait 10");
        Assert.Equal(30f, GameObject.Find("powerP1").GetComponent<Slider>().value);
    }

    [Fact]
    public void botRunsItsPowerOnPlayer1AtAFullBar()
    {
        run("match mobie1 mobie10", "wait 4.9");
        Assert.Null(GameObject.Find("CookieEffect(Clone)"));
        // At 4.9 seconds no cookie effect exists yet. Half a second later, player1 goes left under
        // "move 1", and the effect hangs under the bot.
        Assert.True(moved("player1", "move 1", "wait 0.5") < 0);
        Assert.True(GameObject.Find("playerBot").transform.Find("CookieEffect(Clone)"));
    }

    // mobie5's, the ball frozen, is fire1RunsPlayer1sPowerWhileItsBarLasts
    [Fact]
    public void powersOfMobies1To10()
    {
        // Each power call gives player1 the named mobie against a mobie1 bot, and one or two
        // checks follow for that power.
        power("mobie1");
        Assert.Equal(5, body("ball").gravityScale);
        Assert.Equal(1, GameObject.Find("ball").transform.Find("FireEffect(Clone)").GetComponent<Renderer>().sortingOrder);
        power("mobie2");
        Assert.True(GameObject.Find("playerBot").transform.Find("FrostEffect(Clone)"));
        Assert.Equal(0.3f, serialized("playerBot", "movementSpeed"));
        power("mobie3");
        Assert.Equal(RigidbodyConstraints2D.FreezePositionX, body("ball").constraints);
        power("mobie4");
        Assert.Equal(RigidbodyConstraints2D.FreezePositionY, body("ball").constraints);
        power("mobie6");
        Assert.Equal("egg", sprite("playerBot"));
        Assert.Equal(RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation, body("playerBot").constraints);
        power("mobie7");
        Assert.Equal(new Vector3(-0.03f, 0.07f, 0), GameObject.Find("playerBot").transform.localScale);
        power("mobie8");
        // The scale of (0.3, 0.42, 0) is three times the (0.1, 0.14, 0) that the reset restores
        // further down.
        Assert.Equal(new Vector3(0.3f, 0.42f, 0), GameObject.Find("player1").transform.localScale);
        power("mobie9");
        Assert.Equal(30f, serialized("player1", "movementSpeed"));
        power("mobie10");
        Assert.True(GameObject.Find("player1").transform.Find("CookieEffect(Clone)"));
    }

    [Fact]
    public void resetAfterAPowerPutsEverythingBack()
    {
        run("match mobie1 mobie2", "wait 3.5");
        var skills = GameObject.Find("Game").GetComponent<characterSkills>();
        skills.mobie1();
        skills.mobie2(true);
        skills.mobie3();
        skills.mobie6();
        skills.mobie8();
        skills.mobie10(true);
        GameObject.Find("Game").GetComponent<game>().resetAfterSkillToNormalEnviroment();
        // The reset has to undo every power called above: gravity back to 1, the ball free and the
        // bot keeping only FreezeRotation, the bot's sprite back to mobie2, player1's size and
        // fields restored, and no Effect(Clone) object left.
        Assert.Equal(1, body("ball").gravityScale);
        Assert.Equal(new[] { RigidbodyConstraints2D.None, RigidbodyConstraints2D.FreezeRotation }, new[] { body("ball").constraints, body("playerBot").constraints });
        Assert.Equal("mobie2", sprite("playerBot"));
        Assert.Equal(new Vector3(0.1f, 0.14f, 0), GameObject.Find("player1").transform.localScale);
        Assert.Equal(new object[] { 10f, 50000f, null, false }, new[] { "movementSpeed", "jumpForce", "target", "playerEnchanted" }.Select(f => serialized("player1", f)));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameObject>(), o => o.name.EndsWith("Effect(Clone)"));
    }

    [Fact]
    public void player1FollowsTheStickAndJumps()
    {
        run("match mobie1 mobie2", "wait 3.5");
        // Half a second at "move -1" moves player1 about -5 (checked to one decimal), which fits
        // the movementSpeed of 10 checked in the reset test.
        Assert.Equal(-5, moved("player1", "move -1", "wait 0.5", "move 0"), 1);
        run("press Jump", "wait 0.1");
        Assert.Equal(50000, body("player1").velocity.y);
    }

    [Fact]
    public void botWalksToTheBallOrToPlayer1UnderItsAttack()
    {
        // With the ball at x = 5, the bot walks right and jumps with 20000. While Fire1 holds
        // player1's mobie10 power, the bot walks left instead, and it turns right again on
        // release.
        run("match mobie10 mobie2", "wait 3.5", "ball 5 0");
        Assert.True(moved("playerBot", "wait 0.5") > 0);
        Assert.Equal(20000, body("playerBot").velocity.y);
        Assert.True(moved("playerBot", "press Fire1", "wait 0.5") < 0);
        Assert.True(moved("playerBot", "release Fire1", "wait 0.5") > 0);
    }

    [Fact]
    public void twoPlayerMatchAsTheGuest()
    {
        run("online mobie3 mobie5 guest", "wait 3");
        // As the guest, this side's own mobie5 is player1 and the master's mobie3 is player2, a
        // child of bg1, and no bot is made.
        Assert.Equal("bg1", GameObject.Find("player2").transform.parent.name);
        Assert.Equal(new[] { "mobie3", "mobie5" }, new[] { sprite("player2"), sprite("player1") });
        Assert.Null(GameObject.Find("playerBot"));
        run("wait 4", "recv 1 2", "wait 0.1");
        Assert.Equal("", text("pointScore"));
        // "recv 1 2" hands in a ball position of (1, 2), which the guest applies while its
        // countdown text stays empty.
        Assert.Equal(new Vector2(1, 2), body("ball").position);
        run("press Fire1", "wait 0.1");
        Assert.True(body("ball").isKinematic);
    }

    [Fact]
    public void twoPlayerMatchAsTheMaster()
    {
        run("online mobie3 mobie5 master", "wait 12", "join", "wait 3");
        Assert.Equal(new[] { "mobie3", "mobie5" }, new[] { sprite("player1"), sprite("player2") });
        Assert.Equal(body("ball").position, PhotonNetwork.sent.Single());
    }

    private static void run(params string[] lines)
    {
        foreach (var line in lines)
        {
            commands.execute(line);
        }
    }

    // player1 wears the mobie and holds Fire1 once the countdown is over
    private static void power(string mobie)
    {
        // Fire1 is released first because GetButtonDown needs the button to be up on the frame
        // before the press.
        run("release Fire1", "match " + mobie + " mobie1", "wait 3.5", "press Fire1", "wait 0.1");
    }

    /// <summary>
    /// This gives the change in local x, positive to the right, across the given commands.
    /// </summary>
    private static float moved(string name, params string[] lines)
    {
        float before = x(name);
        run(lines);
        return x(name) - before;
    }

    private static float x(string name)
    {
        // For a child, such as player2 under bg1, this is relative to the parent, not a world
        // position.
        return GameObject.Find(name).transform.localPosition.x;
    }

    private static string text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    private static string sprite(string name)
    {
        return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.name;
    }

    private static Rigidbody2D body(string name)
    {
        return GameObject.Find(name).GetComponent<Rigidbody2D>();
    }

    private static object serialized(string name, string field)
    {
        // This reads from the object's first script. A field name that is not found makes GetField
        // return null, and the call then throws.
        var script = GameObject.Find(name).GetComponent<MonoBehaviour>();
        return script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script);
    }
}
