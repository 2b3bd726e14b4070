using UnityEngine;

public class BackGroundGroup : MonoBehaviour
{
    // units per second
    public float speed = 1.0f;

    // the background repeats after this width
    public float width = 20.0f;

    private float startX;

    // Start is called before the first frame update
    void Start()
    {
        this.startX = transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(-this.speed * Time.deltaTime, 0.0f, 0.0f);

        // 背景の幅だけ進んだら戻す
        if (transform.position.x <= this.startX - this.width)
        {
            transform.position += new Vector3(this.width, 0.0f, 0.0f);
        }
    }

    public void addSpeed(float add)
    {
        this.speed += add;
    }
}
