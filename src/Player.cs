/*
 * Controls the swimmer: Update sets the Animator's jump flag from whether the body is at or above
 * baseHeight, jump launches it only while that flag is clear, and trigger hits either end the run
 * through SwimController.gameover or remove picked-up items. addSpeed speeds the animation and
 * flashes a dash particle.
 */
using UnityEngine;
using DG.Tweening;

public class Player : MonoBehaviour
{
    public SwimController controller;

    public float baseHeight = -1.1f;
    public GameObject sprite;
    private Animator animator;
    private Rigidbody2D rb2d;

    public GameObject dashParticle;

    private bool deadFlg = false;

    // Start is called before the first frame update
    void Start()
    {
        animator = sprite.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // rb2d is only assigned here, so jump needs at least one Update to have run.
        rb2d = GetComponent<Rigidbody2D>();
        //ジャンプ中だったら
        animator.SetBool("jump", transform.position.y >= baseHeight);

    }


    public void addSpeed(float add)
    {

        animator.speed += add;

        GameObject particle = Instantiate(dashParticle, transform.position, Quaternion.identity);
        particle.transform.parent = transform;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            Destroy(particle);
        });
    }
    public void jump()
    {

        //ジャンプ中だったら処理なし
        if (animator.GetBool("jump"))
        {
            return;
        }
        // Setting the flag now blocks a repeat jump before the next Update recomputes it.
        animator.SetBool("jump", true);
        rb2d.velocity = new Vector2(0, 20f);

    }

    public void dead()
    {

        deadFlg = true;
        animator.speed = 0f;

        Sequence seq = DOTween.Sequence();
        seq.Append(
            gameObject.transform.DORotate(new Vector3(0,0,90f), 0.5f)
            );
        seq.Append(
            gameObject.transform.DOMove(new Vector3(0.25f, 0, 0), 0.2f).SetRelative()
            );

    }
    void OnTriggerEnter2D(Collider2D collider)
    {

        // Once dead, later contacts are ignored, so gameover is reached only once from here.
        if (deadFlg)
        {
            return;
        }
        if (collider.gameObject.tag == "Enemy")
        {
            dead();
            controller.gameover();

        }
        else if (collider.gameObject.tag == "Item")
        {
            Destroy(collider.gameObject);
        }

    }

}
