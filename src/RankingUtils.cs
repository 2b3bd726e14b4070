using UnityEngine;
using NCMB;

public class RankingUtils : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        NCMBObject testData = new NCMBObject("TestClass");
        testData["message"] = "Hello, NCMB!";
        // The save runs asynchronously with no callback, so its result is not checked. A record is
        // written each time Start runs.
        testData.SaveAsync();

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
