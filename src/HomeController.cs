/*
 * Runs the home screen: Start parses a fixed deadline, bounces the two human objects in place and
 * fades the countdown text in, and Update rewrites that text each frame. The public methods answer
 * UI events: training taps, the swim scene, the about panel and links.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeController : MonoBehaviour
{
    //remindtext
    public Text remindText;

    //muscle
    public Text muscleText;

    //human
    public GameObject human01;
    public GameObject human02;

    //about
    public GameObject aboutPanel;

    private LimitUtils limitUtils;

    private int muscleCnt = 0;

    // Start is called before the first frame update
    void Start()
    {
        // An unparsable deadline string makes DateTime.Parse throw, stopping the rest of Start.
        limitUtils = new LimitUtils("2020/07/24 20:00");

        Sequence seq = DOTween.Sequence();
        seq.PrependInterval(0f);
        // A zero relative end point jumps in place: 500 hops over 0.1 × 1000 = 100 seconds, 0.2
        // seconds each.
        seq.Append(
            human01.transform.DOJump(new Vector3(0f, 0f, 0f), 1f, 500, 0.1f * 1000).SetEase(Ease.Linear)
                .SetRelative()
            );

        Sequence seq2 = DOTween.Sequence();
        seq2.PrependInterval(0.3f);
        seq2.Append(
            human02.transform.DOJump(new Vector3(0f, 0f, 0f), 1f, 500, 0.1f * 1000).SetEase(Ease.Linear)
                .SetRelative()
            );

        //remindText
        remindText.transform.DOMove(new Vector3(0, -50f, 0)
            , 0f).SetEase(Ease.Linear).SetRelative();
        // The zero-duration tweens snap the text 50 units down and transparent; the one-second
        // ones raise it and fade it back in.
        DOTween.ToAlpha(() => remindText.color, x => remindText.color = x, 0f, 0f);
        remindText.transform.DOMove(new Vector3(0, 50f, 0)
            , 1f).SetEase(Ease.Linear).SetRelative();
        DOTween.ToAlpha(() => remindText.color, x => remindText.color = x, 1f, 1f);

    }

    // Update is called once per frame
    void Update()
    {
        remindText.text = limitUtils.getRemindTime_DayHHMMSS();

    }

    public void traning()
    {
        muscleCnt++;
        muscleText.text = "muscle x " + muscleCnt;
    }

    public void goSwim()
    {
        SceneManager.LoadScene("SwimScene");
    }

    public void openAbout()
    {

        aboutPanel.SetActive(true);

    }

    public void closeAbout()
    {

        aboutPanel.SetActive(false);

    }

    public void goApp(string url)
    {
        // System.Uri throws on relative or malformed strings; AbsoluteUri passes on the normalized
        // form.
        var uri = new System.Uri(url);
        openBrowser(uri.AbsoluteUri);
    }

    /// <summary>
    /// URLをブラウザで開く
    /// </summary>
    private void openBrowser(string url)
    {
        Application.OpenURL(url);
    }
}
