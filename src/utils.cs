using UnityEngine;
using UnityEngine.UI;

public class utils
{
    //the names written above each power in characterSkills
    private static string[] mobieNames = { "Speed", "Slow", "Jump", "Split", "Freeze", "Broke", "Happy", "Big Head", "Jumper", "Attack", "Despair", "Smile", "Suffering" };

    public static string getMobieNameByNumber(int number)
    {
        return mobieNames[number - 1];
    }

    public static void checkScore(string name)
    {
        GameObject.Find(name).GetComponent<Text>().text = PlayerPrefs.GetInt("money").ToString();
    }

    public static void deleteAllGameObjects()
    {
        foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
        {
            Object.Destroy(gameObject);
        }
    }

    //the mobies that the shop sells, by the name of their sprite
    public static Sprite getGivenCharacter(string name)
    {
        return Resources.Load<Sprite>("Images/Mobies/Used/" + name);
    }
}
