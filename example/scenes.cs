/*
 * Builds in code the objects the game loads. The static constructor registers sprites, effect
 * prefabs, menu views and the network player prefab under Resources paths, once, before the class
 * is first used. loadMatch and loadStartMenu each clear the scene through
 * utils.deleteAllGameObjects and then build their own objects. The private helpers create named
 * objects under an optional parent and fill a script's private fields through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// What Unity's scenes and prefabs would hold, built in code; art is a blank sprite with only a name.
public static class scenes
{
    static scenes()
    {
        // Registers mobie1 to mobie13, the names that match and online pass as sprite names.
        for (int i = 1; i <= 13; i++)
        {
            Resources.add("Images/Mobies/Used/mobie" + i, new Sprite { name = "mobie" + i });
        }
        Resources.add("Images/ExtrasMobies/egg", new Sprite { name = "egg" });
        // Every effect prefab gets the same three components: a particle system, a renderer and
        // particleSorting.
        foreach (var effect in new[] { "FireEffect", "FrostEffect", "CookieEffect" })
        {
            var prefab = new GameObject(effect);
            prefab.AddComponent<ParticleSystem>();
            prefab.AddComponent<Renderer>();
            prefab.AddComponent<particleSorting>();
            Resources.add("Prefabs/" + effect, prefab);
        }
        Resources.add("Scenes/EndGame", view("EndGame", "winorloose", "result", "moneyValueEnd"));
        var startMenu = view("StartMenu", "moneyValue");
        child("shop", startMenu, new Vector3()).AddComponent<shop>();
        Resources.add("Scenes/StartMenu", startMenu);
        Resources.add("Scenes/MessageBox", view("MessageBox", "title", "message"));
        // player2 has no parent and always wears mobie1; PhotonNetwork.Instantiate positions each
        // spawned copy.
        var player2 = player("player2", null, "mobie1", new Vector3());
        player2.AddComponent<playerMovement>();
        Resources.add("player2", player2);
    }

    // the match: player1 wearing p1Sprite, the bot wearing botSprite
    public static void loadMatch(string p1Sprite, string botSprite)
    {
        utils.deleteAllGameObjects();
        var bg = new GameObject("bg1");
        // The background is the parent of both players and the ball, so their positions below are
        // local to it.
        bg.tag = "bg";
        bg.AddComponent<SpriteRenderer>();
        var player1 = player("player1", bg, p1Sprite, new Vector3(-2.08f, -2.43f, 0f));
        player1.AddComponent<playerMovement>();
        var playerBot = player("playerBot", bg, botSprite, new Vector3(2f, -2.42f, 0f));
        var ball = child("ball", bg, new Vector3(-18.57f, -3.64f, 0f));
        var ballRigidBody = ball.AddComponent<Rigidbody2D>();
        // The bot chases the ball, because its Start copies defaultTarget into target.
        playerBot.AddComponent<playerAI>().defaultTarget = ball.transform;
        // The serialize call below relies on this name order, texts[0] to texts[4].
        var texts = new[] { "p1", "p2", "p1Score", "p2Score", "pointScore" }.Select(t => new GameObject(t).AddComponent<Text>()).ToArray();
        var powers = new[] { "powerP1", "powerP2" }.Select(p => new GameObject(p).AddComponent<Slider>()).ToArray();
        foreach (var power in powers)
        {
            power.maxValue = 30;
        }
        var sprites = new[] { new Sprite { name = "background1" }, new Sprite { name = "background2" }, new Sprite { name = "background3" } };
        // Each name must match a private instance field of game exactly, and each value must fit
        // that field's type. A misspelt name makes GetField return null, and SetValue then throws.
        serialize(new GameObject("Game").AddComponent<game>(), "p1", texts[0], "p2", texts[1], "p1Score", texts[2], "p2Score", texts[3],
            "pointScore", texts[4], "player1", player1, "playerBot", playerBot, "ball", ball, "ballRigidBody", ballRigidBody,
            "gravityScaleBall", 1f, "powerP1", powers[0], "powerP2", powers[1], "sprites", sprites);
    }

    public static void loadStartMenu()
    {
        utils.deleteAllGameObjects();
        // The instance gets the plain name StartMenu, and checkScore then writes the saved money
        // into its moneyValue text.
        Object.Instantiate(Resources.Load("Scenes/StartMenu")).name = "StartMenu";
        utils.checkScore("moneyValue");
    }

    // sets a script's fields by name, as Unity's inspector does
    private static void serialize(object script, params object[] fields)
    {
        // fields alternates name and value, with index i the name and i + 1 its value, so an odd
        // count throws on the last name.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Only non-public instance fields declared on the script's own type are found; public
            // fields and private fields of a base class are not.
            script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, fields[i + 1]);
        }
    }

    private static GameObject child(string name, GameObject parent, Vector3 localPosition)
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the root. The position is set after parenting, so it
        // is local to the parent.
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    private static GameObject player(string name, GameObject parent, string sprite, Vector3 localPosition)
    {
        var gameObject = child(name, parent, localPosition);
        // The path prefix is added here, so callers pass only a name such as mobie3.
        gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Mobies/Used/" + sprite);
        gameObject.AddComponent<Rigidbody2D>();
        return gameObject;
    }

    private static GameObject view(string name, params string[] texts)
    {
        var root = new GameObject(name);
        foreach (var text in texts)
        {
            child(text, root, new Vector3()).AddComponent<Text>();
        }
        return root;
    }
}
