/*
 * Sells a random character for coins when this object's collider is clicked. checkIfCoins deducts
 * the price first; a random number then picks a character, the start menu is rebuilt, and a
 * MessageBox prefab reports either a duplicate or a new unlock, which is stored as a PlayerPrefs
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class shop : MonoBehaviour
{
    private Sprite[] characters;
    /// <summary>
    /// Price in coins, static, so every shop instance uses the same value.
    /// </summary>
    public static int defaultMobieValue = 10;

    private void OnMouseDown()
    {
        buyARandomMobie();
    }

    public void buyARandomMobie()
        {
            // Coins are spent before the pick, so a duplicate still costs the price.
            if(checkIfCoins()){
            characters = Resources.LoadAll<Sprite>("Images/Mobies/Used");
            // The upper bound is exclusive, so 5 loaded sprites give a number from 2 to 5.
            int choosenMobieIndex = Random.Range(2, characters.Length + 1);
            this.goToStartMenu();
            if (PlayerPrefs.HasKey("mobie" + choosenMobieIndex))
            {
                utils.deleteAllGameObjects();
                var messageBox = Instantiate(Resources.Load("Scenes/MessageBox")) as GameObject;
                messageBox.name = "MessageBox";

                Text title = GameObject.Find("title").GetComponent<Text>();
                title.text = "Oops :(";

                Text message = GameObject.Find("message").GetComponent<Text>();
                message.text = "You already buyed the mobie called " + utils.getMobieNameByNumber(choosenMobieIndex) + "!";

            }
            else
            {
                utils.deleteAllGameObjects();
                var messageBox = Instantiate(Resources.Load("Scenes/MessageBox")) as GameObject;
                messageBox.name = "MessageBox";

                Text title = GameObject.Find("title").GetComponent<Text>();
                title.text = "Yaaay :D";

                Text message = GameObject.Find("message").GetComponent<Text>();
                message.text = "Congratulations you obtained the Mobie called " + utils.getMobieNameByNumber(choosenMobieIndex) + "!";

                // The existence of the key, checked above, is what marks the character as owned.
                PlayerPrefs.SetInt("mobie" + choosenMobieIndex, 1);
            }
            }
            

        }
    

    public bool checkIfCoins()
    {

        // A balance of 12 becomes 2 and returns true; 8, or no key at all, returns false and
        // leaves the balance unchanged.
        if (PlayerPrefs.HasKey("money") && PlayerPrefs.GetInt("money") >= defaultMobieValue)
        {
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - defaultMobieValue);
        
            return true;
        }

        return false;

    }

    public void goToStartMenu()
    {
        utils.deleteAllGameObjects();
        var prefab = Instantiate(Resources.Load("Scenes/StartMenu")) as GameObject;
        prefab.name = "StartMenu";
        // Refreshes the displayed balance through the element name passed in.
        utils.checkScore("moneyValue");

    }

}
