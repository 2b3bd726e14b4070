using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeKuma : MonoBehaviour
{
    public GameObject sprite;
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // The Animator is taken from the sprite child, not from this object.
        animator = sprite.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
