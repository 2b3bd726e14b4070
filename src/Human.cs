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
            // Every rank from 4 upward gets the "th" suffix.
            rankText.text = rank + "th";
        }

    }

    public void showData()
    {



    }
}
