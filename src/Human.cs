using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Human : MonoBehaviour
{

    public GameObject sprite;

    public Text nameText;
    public Text rankText;

    public string name;
    public int rank;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only the text fields are updated here. Name and rank are stored as given.
    /// </summary>
    public void setup(string name, int rank, int num)
    {

        this.name = name;
        this.rank = rank;
        nameText.text = name;

        // A rank of zero or less is treated as unknown.
        if(rank <= 0)
        {
            rankText.text = "?th";
        }else if(rank == 1)
        {
            rankText.text = "1st";
        }else if(rank == 2)
        {
            rankText.text = "2nd";
        }
        else if (rank == 3)
        {
            rankText.text = "3rd";
        }
        else
        {
            // From 4 upward the last digit picks the suffix (21st, 22nd, 23rd), but 11 to 13 take "th".
            int lastDigit = (rank % 100 >= 11 && rank % 100 <= 13) ? 0 : rank % 10;
            rankText.text = rank + (lastDigit == 1 ? "st" : lastDigit == 2 ? "nd" : lastDigit == 3 ? "rd" : "th");
        }

    }

    public void showData()
    {



    }
}
