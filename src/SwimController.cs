/*
 * Runs one round of a runner game in which the player passes a fixed number of rival runners.
 * Update adds distance to the score on a short timer and spawns a rival every ten seconds, using
 * the HumanInfo that getRunner has placed in tmpHuman. getRunner fills tmpHuman from the NCMB
 * "ranking" class, or with a fallback name and rank when a request fails. Once the last rival is
 * passed, gameclear runs; gameclear and gameover both set State.GameOver, which stops Update, dash
 * and jump, and then call showResult. showResult saves the hiscore in PlayerPrefs, uploads it to
 * the ranking, shows the player's rank and the total number of entries, and captures the
 * screenshot that share later attaches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

using UnityEngine.Advertisements;

using SocialConnector;

using NCMB;

/// <summary>
/// Start must finish its setup before the first Update, because the timers and audio sources it
/// assigns are read there.
/// </summary>
public class SwimController : MonoBehaviour
{
    public Player player;

    /// <summary>
    /// Shows how many rivals are left, as "x" + (HUMAN_NUM - num), once each rival's animation
    /// ends.
    /// </summary>
    public Text numText;
    public Text scoreText;
    public Text hiscoreText;
    public Text playerText;

    public GameObject menuPanel;
    public GameObject resultPanel;
    public Text resultRankText;
    public Text resultAllText;
    public Text resultScoreText;
    public Text resultHiScoreText;
    public InputField nameInputField;

    public GameObject itemObject;
    public GameObject humanObject;

    public BackGroundGroup backGroundGroup;

    public GameObject dashSalmonFish;
    public GameObject humanNoEnemyObject;
    public GameObject goal;

    ArrayList humanList = new ArrayList();
    /// <summary>
    /// The next rival to spawn. It is written only from getRunner's callbacks and read by Update
    /// and gameover. Update does not spawn while it is null.
    /// </summary>
    HumanInfo tmpHuman = null;

    /// <summary>
    /// How many rivals must be spawned before gameclear is scheduled. It also sets the count shown
    /// in numText.
    /// </summary>
    const int HUMAN_NUM = 10;

    /// <summary>
    /// Holds the name and rank shown above a spawned rival. Fallback entries made when a request
    /// fails use negative ranks.
    /// </summary>
    private class HumanInfo
    {
        public string name;
        public int rank;

        public HumanInfo(string name, int rank)
        {
            this.name = name;
            this.rank = rank;
        }
    }

    /// <summary>
    /// Distance in thousandths of a metre, formatted by getScoreM. For example, 12345 shows as
    /// "000012.345m".
    /// </summary>
    private int score;
    /// <summary>
    /// Copy of score taken when showResult starts, used for the result screen.
    /// </summary>
    private int fixScore;

    /// <summary>
    /// Number of rivals spawned so far. It is incremented at each spawn, passed to getRunner as the
    /// request index, and used to place passed runners in a row.
    /// </summary>
    int num;

    /// <summary>
    /// Adds up delta time until cnt reaches max. It never resets itself, so each caller calls reset
    /// after acting on a timeout.
    /// </summary>
    private class CountTimer
    {
        public float cnt;
        public float max;

        public CountTimer(float max)
        {
            this.cnt = 0.0f;
            this.max = max;
        }

        public bool isTimeout()
        {
            return (max <= cnt);
        }

        public void reset()
        {
            this.cnt = 0.0f;
        }

        public void update(float dt)
        {
            this.cnt += dt;
        }
    }

    float dtCntWater = 0.0f;

    /// <summary>
    /// Ten-second rival spawn interval. Its max is raised to 9999 after the last rival so no
    /// further spawns happen.
    /// </summary>
    private CountTimer cntTimerHuman;
    /// <summary>
    /// Score tick interval of 0.05 seconds.
    /// </summary>
    private CountTimer cntTimerMeter;

    /// <summary>
    /// Ranking name. It is loaded from PlayerPrefs in Start, changed by onFinishNameField, and sent
    /// with each ranking upload.
    /// </summary>
    private string name = string.Empty;

    private bool runnerLocal = false; // TRUE時ネットワーク接続を行わず、ローカルでランナー人生成

    /// <summary>
    /// Extra speed gained from dashes, 0.01 per dash. It raises rival animator speed and shortens
    /// the attack slide.
    /// </summary>
    private float speed = 0.0f;
    /// <summary>
    /// Score multiplier per tick. It starts at 1, goes up by one per completed dash, and is shown
    /// by updatePlayerSpeed.
    /// </summary>
    private int addMeter = 1;

    /// <summary>
    /// These are assigned by component index in Start, so their order on the GameObject matters.
    /// </summary>
    private AudioSource bgm;
    private AudioSource seDamage;
    private AudioSource seDash;
    private AudioSource seJump;
    private AudioSource seAttack;

    /// <summary>
    /// Shaken left and right by gameover.
    /// </summary>
    public GameObject shakeObj;

    // save key for PlayerPrefs
    const string KEY_RUN_HISCORE    = "KEY_RUN_HISCORE";
    /// <summary>
    /// These keys are shared by the load and save helpers near the end of the class.
    /// </summary>
    const string KEY_RUN_NAME       = "KEY_RUN_NAME";
    const string KEY_RUN_ID         = "KEY_RUN_ID";
    const string KEY_RUN_PLAYCNT    = "KEY_RUN_PLAYCNT";

    // share resource
    const string HASH_TAG_JP = "くまランナー";
    /// <summary>
    /// IMG_FILENAME is the name passed to ScreenCapture in updateRankingResultText, and the name
    /// share looks for under persistentDataPath.
    /// </summary>
    const string HASH_TAG_EN = "RunJumpBear";
    const string APP_URL = "https://share.example/app";
    const string IMG_FILENAME = "evlelix_kumarunning.png";

    // game state
    enum State
    {
        /// <summary>
        /// Start sets GamePlay, and gameclear and gameover set GameOver. Update, dash, jump and the
        /// passed-runner spawn all check this value.
        /// </summary>
        GameLoad = 0,
        GamePlay = 1,
        GameOver = 2
    }
    State state;

    public string gameId = ""; // 本作用と検証用と分ける

    /// <summary>
    /// Passed to Advertisement.Initialize together with gameId.
    /// </summary>
    public bool enableTestMode = true;

    // Use this for initialization
    IEnumerator Start()
    {
        // Play begins at once; the ad loop at the end of Start does not hold the game back.
        this.state = State.GamePlay;

        // The panel is shrunk to zero so that showResult's DOScale to 1 grows it into view.
        this.resultPanel.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        this.resultPanel.SetActive(false);

        // The menu is moved 400 units down so that showResult's relative move of 400 up brings it
        // back.
        this.menuPanel.transform.position += new Vector3(0, -400, 0);
        this.menuPanel.SetActive(false);

        this.updateScore(this.hiscoreText, this.loadHiScore());

        this.name = this.loadRankingName();
        this.nameInputField.text = this.name;

        this.cntTimerHuman = new CountTimer(10);
        this.cntTimerMeter = new CountTimer(0.05f);
        this.updatePlayerSpeed();

        // sound
        AudioSource[] audioSource = gameObject.GetComponents<AudioSource>();
        // Indexes 0 to 4 must match the order of the AudioSource components on this GameObject.
        // Fewer than five components throws here.
        bgm = audioSource[0];

        seDash = audioSource[1];
        seDamage = audioSource[2];
        seJump = audioSource[3];
        seAttack = audioSource[4];

        // The first rival is fetched now. If the request has not answered by the first 10 second
        // spawn, the spawn waits for it.
        this.getRunner(0);

        // This only polls every half second until an ad is ready and then ends; the ad itself is
        // shown from showResult.
        Advertisement.Initialize(this.gameId, this.enableTestMode);
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Polls ad readiness every half second and then finishes, without showing anything.
    /// </summary>
    IEnumerator showAd()
    {
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Once the game has ended, the timers, score and rival spawning all stop here.
        if (this.state == State.GameOver)
        {
            return;
        }

        this.dtCntWater += Time.deltaTime;
        this.cntTimerHuman.update(Time.deltaTime);
        this.cntTimerMeter.update(Time.deltaTime);

        this.updateScore(this.scoreText, this.score);

        // Every 0.05 s this adds addMeter * deltaTime * 100, truncated. With addMeter 1 and a
        // 0.016 s frame, 1.6 truncates to 1. Any frame shorter than 0.01 s adds 0.
        if (this.cntTimerMeter.isTimeout())
        {
            this.cntTimerMeter.reset();
            this.addScore((int)(this.addMeter * Time.deltaTime * 100.0f));
        }

        // The spawn timer keeps counting while tmpHuman is null, so a late rival appears on the
        // first frame it arrives.
        if (this.cntTimerHuman.isTimeout() && this.tmpHuman != null)
        {
            this.cntTimerHuman.reset();

            GameObject human = Instantiate(humanObject, new Vector3(5.0f, -1.5f, 0.0f), Quaternion.identity);

            Human humanComp = human.GetComponent<Human>();
            // The rival is set up with the value of num from before the increment below.
            humanComp.setup(tmpHuman.name, tmpHuman.rank, num);
            humanComp.sprite.GetComponent<Animator>().speed = 1.0f + speed;

            // The callbacks below read the field num when they run, not its value at this point.
            ++this.num;

            // The rival's labels are hidden by scaling x to 0. It walks 3 units left over 5
            // seconds, then its rank and then its name pop to 1.4 and settle back to 1.
            Sequence seq = DOTween.Sequence();

            // 敵演出
            seq.Append(humanComp.rankText.transform.DOScale(new Vector3(0.0f, 1.0f, 1.0f), 0.01f).SetEase(Ease.Linear));
            seq.Append(humanComp.nameText.transform.DOScale(new Vector3(0.0f, 1.0f, 1.0f), 0.01f).SetEase(Ease.Linear));
            seq.Append(human.transform.DOMove(new Vector3(-3.0f, 0.0f, 0.0f), 5.0f).SetEase(Ease.Linear).SetRelative());
            seq.Append(humanComp.rankText.transform.DOScale(new Vector3(1.4f, 1.4f, 1.0f), 0.2f).SetEase(Ease.Linear));
            seq.Append(humanComp.rankText.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.05f).SetEase(Ease.Linear));
            seq.Append(humanComp.nameText.transform.DOScale(new Vector3(1.4f, 1.4f, 1.0f), 0.2f).SetEase(Ease.Linear));
            seq.Append(humanComp.nameText.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.05f).SetEase(Ease.Linear));

            Vector3 targetHumanPos = new Vector3(0.0f, 0.0f, 0.0f);
            // A relative move of zero for 1 to 2 seconds, which acts as a random pause before the
            // attack.
            var holdDuration = UnityEngine.Random.Range(1.0f, 2.0f);

            seq.Append(human.transform.DOMove(targetHumanPos, holdDuration).SetRelative());

            // ここから戦闘演出

            seq.Append(humanComp.rankText.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.05f).SetEase(Ease.Linear));
            // Both labels are hidden before the attack motion.
            seq.Append(humanComp.nameText.transform.DOScale(new Vector3(0.0f, 0.0f, 0.0f), 0.05f).SetEase(Ease.Linear));

            // 攻撃演出 ヒットまで

            seq.AppendCallback(() =>
            {
                // The attack sound plays once the labels have shrunk.
                this.seAttack.Play();
            });

            // The integer Range excludes its upper bound, so this picks motion 0 or 1.
            var attackMotionCnt = UnityEngine.Random.Range(0, 2);
            // Slide time falls by 0.1 s for each 1.0 of speed and is held at 0.5 s or more. For
            // example, 10 dashes give about 1.49 s.
            var dur = (1.5f - speed / 10.0f);

            if (dur <= 0.5f)
            {
                dur = 0.5f;
            }

            // The first two rivals always use motion 0.
            if (this.num <= 2)
            {
                attackMotionCnt = 0;
            }

            // Motion 0 tips the rival back and slides it 6 units left. Motion 1 tips it forward
            // and sends it in an arc 2 units high over the same 6 units. Both freeze its animation
            // first.
            if (attackMotionCnt == 0)
            {
                seq.Append(human.transform.DORotate(new Vector3(0.0f, 0.0f, -90.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
                seq.AppendCallback(() =>
                {
                    humanComp.sprite.GetComponent<Animator>().speed = 0.0f;
                });
                seq.Append(human.transform.DOMove(new Vector3(-6.0f, 0.0f, 0.0f), dur).SetRelative());
            }
            else if (attackMotionCnt == 1)
            {
                seq.Append(human.transform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
                seq.AppendCallback(() =>
                {
                    humanComp.sprite.GetComponent<Animator>().speed = 0.0f;
                });
                seq.Append(human.transform.DOJump(new Vector3(-6.0f, 0.0f, 0.0f), 2.0f, 1, dur).SetRelative());
            }

            // This runs after the attack. It removes the rival and updates the counter, and while
            // play continues it adds a passed runner and either schedules the clear or fetches the
            // next rival.
            seq.AppendCallback(() =>
            {
                Destroy(human); // 勝手に消えていくようにする

                this.numText.text = "x" + (HUMAN_NUM - num);

                if (this.state == State.GamePlay)
                {
                    GameObject humanNoEnemy = Instantiate(humanNoEnemyObject, new Vector3(-10.0f, -1.3f, 0.0f), Quaternion.identity);

                    Human humanComp2 = humanNoEnemy.GetComponent<Human>();
                    humanComp2.sprite.GetComponent<Animator>().speed = 1.0f + speed;

                    Sequence seq2 = DOTween.Sequence();
                    // Passed runners line up at x = -1.6 + 0.5 * num. For example, num 1 gives
                    // -1.1 and num 10 gives 3.4.
                    seq2.Append(humanNoEnemy.transform.DOMove(new Vector3(-1.6f + 0.5f * num, -1.3f, 0.0f), 1.0f).SetEase(Ease.Linear));
                    // After the last rival, spawning stops and gameclear runs five seconds later
                    // on its own sequence.
                    if (num >= HUMAN_NUM)
                    {
                        this.cntTimerHuman.reset();
                        this.cntTimerHuman.max = 9999;

                        Sequence seq3 = DOTween.Sequence();
                        seq3.AppendInterval(5.0f);
                        seq3.AppendCallback(() => {
                            this.gameclear();
                        });
                    }
                    else
                    {
                        // num is passed as the index; getRunner's rank callback compares it with
                        // num to detect a request made for an earlier rival.
                        this.getRunner(num);
                    }
                }
            });
            
            
        }

        if (Input.GetMouseButtonDown(0))
        {
            // OverlapPoint checks that something is under the click. A downward raycast from the
            // same point then supplies the collider to test.
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D overlapCollider = Physics2D.OverlapPoint(mousePos);

            if (overlapCollider)
            {
                RaycastHit2D hitObject = Physics2D.Raycast(mousePos, -Vector2.up);

                
                // An Item is flown to the absolute point (0, 3, 0) over 2 seconds and then
                // destroyed.
                if (hitObject.collider.gameObject.tag == "Item")
                {
                    Sequence seq = DOTween.Sequence();
                    seq.Append(hitObject.collider.gameObject.transform.DOMove(new Vector3(0.0f, 3.0f, 0.0f), 2.0f));
                    seq.AppendCallback(() =>
                    {
                        Destroy(hitObject.collider.gameObject);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Splits thousandths into whole and fractional metres. For example, 1234567 becomes
    /// "001234.567m".
    /// </summary>
    string getScoreM(int score)
    {
        int scoreA = score / 1000;
        int scoreB = score % 1000;

        return string.Format("{0:000000}", scoreA) + "." + string.Format("{0:000}m", scoreB);
    }

    void updateScore(Text text, int score)
    {
        text.text = this.getScoreM(score);
    }

    public void getRunnerLocal()
    {        
        // Fixed rival with rank -1.
        this.tmpHuman = new HumanInfo("500error", -1);
    }

    /// <summary>
    /// Asks the ranking for the lowest score above 1.5 times the current score. For example, score
    /// 2000 gives a threshold of 3000. The player's own saved record is excluded.
    /// </summary>
    public void getRunner(int index)
    {
        int scoreQuery = (int)(this.score * 1.5f);

        if (this.runnerLocal)
        {
            this.getRunnerLocal();
        }
        else
        {
            var query = new NCMBQuery<NCMBObject>("ranking");
            query.WhereGreaterThan("score", scoreQuery); // 自分よりも大きいスコアから表示

            query.OrderByAscending("score");

            var oid = this.loadRankingId();
            // An empty id means no ranking record has been saved yet, so there is nothing to
            // exclude.
            if (!string.IsNullOrEmpty(oid)) // oidが空でない場合（かつ自身のスコアが同じくらいにいる時は自身）
            {
                query.WhereNotEqualTo("objectId", oid);
            }

            query.Limit = 1; // 一名だけ取得
            query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
            {
                // On a query error, a fixed fallback name with rank -1 is used.
                if (e != null) // NCMB ERROR
                {
                    this.tmpHuman = new HumanInfo("tom", -1);
                }
                else
                {
                    if (objList.Count > 0)
                    {
                        NCMBObject obj = objList[0];

                        // 順位を取りに行く
                        var query2 = new NCMBQuery<NCMBObject>("ranking");
                        // The fetched entry has the lowest score above the threshold, so the count
                        // of entries above that same threshold gives its place from the top, ties
                        // aside.
                        query2.WhereGreaterThan("score", scoreQuery);

                        query2.OrderByAscending("score");
                        if (!string.IsNullOrEmpty(oid)) // oidが空でない場合（かつ自身のスコアが同じくらいにいる時は自身）
                        {
                            query2.WhereNotEqualTo("objectId", oid);
                        }

                        query2.CountAsync((count, ex) =>
                        {
                            // If another rival has been spawned since this request was made, a
                            // fallback with rank -3 is used instead of the result.
                            if (index != this.num)
                            {
                                this.tmpHuman = new HumanInfo("joo", -3);
                            }
                            else if (ex != null) // NCMB ERROR
                            {
                                this.tmpHuman = new HumanInfo("key", -2);
                            }
                            else
                            {
                                this.tmpHuman = new HumanInfo(obj["name"].ToString(), count);
                            }
                        });
                    }
                    else
                    {
                        // When no one scores above the threshold, a fixed entry with rank 1 is
                        // used.
                        this.tmpHuman = new HumanInfo("your soul!", 1);
                    }
                }
            });
        }
    }

    private NCMBObject createNCMBObjectRanking(string name)
    {
        // The saved objectId, if any, is set on the object so the save goes to the same record.
        // Otherwise it stays null and the id is read back after saving.
        var objectId = this.loadRankingId();

        // The stored hiscore is uploaded, not the score of the current run.
        int hiscore = this.loadHiScore();

        // ランキング登録
        NCMBObject rankingClass = new NCMBObject("ranking");
        rankingClass["name"] = name;
        rankingClass["score"] = hiscore;

        if (string.IsNullOrEmpty(objectId))
        {
            rankingClass.ObjectId = null;
        }
        else
        {
            rankingClass.ObjectId = objectId;
        }

        return rankingClass;
    }

    public void showResult(bool gameClear)
    {
        // The play count is incremented first, so the ad check below sees this play.
        this.savePlayCnt();

        this.fixScore = this.score;

        int hiscore = this.loadHiScore();

        bool isHiscore = false;

        // Only a strictly higher score replaces the hiscore.
        if (hiscore < this.score)
        {
            this.saveHiScore(this.score);
            isHiscore = true;
        }

        this.resultPanel.SetActive(true);
        this.menuPanel.SetActive(true);

        Sequence seq = DOTween.Sequence();
        seq.PrependInterval(1.5f);

        seq.AppendCallback(() =>
        {
            var plc = this.loadPlayCnt();

            // 記録更新していなくて3プレイ毎に広告を流す
            if (plc != 0 && plc % 3 == 0 && isHiscore == false)
            {
                Advertisement.Show();
            }
        });

        seq.Append(resultPanel.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f));
        if (isHiscore)
        {
            // PrependInterval adds time at the front of the sequence, so a new hiscore delays the
            // whole result animation to 2.0 seconds.
            seq.PrependInterval(0.5f);
            seq.AppendCallback(() =>
            {
                this.seJump.Play();
                this.updateScore(this.resultHiScoreText, this.loadHiScore());
                this.resultHiScoreText.text = "HI SCORE " + this.resultHiScoreText.text;
                this.resultHiScoreText.color = new Color(1, 0, 0);
            });
            seq.Append(resultHiScoreText.transform.DOJump(new Vector3(0, 0, 0), 30.0f, 2, 0.4f).SetRelative());
        }

        seq.Append(menuPanel.transform.DOMove(new Vector3(0, 400, 0), 0.5f).SetRelative());

        // These texts are set at once. The hiscore line shows the old value until the callback
        // above replaces it and turns it red.
        updateScore(resultScoreText, fixScore);
        updateScore(resultHiScoreText, hiscore);
        this.resultHiScoreText.text = "HI SCORE " + resultHiScoreText.text;
        this.resultRankText.text = "-/-";

        // Both counters show random numbers until updateRankingResultText pauses them.
        var seqRanking = this.counter(this.resultRankText);
        var seqAll = this.counter(this.resultAllText);

        NCMBObject rankingClass = this.createNCMBObjectRanking(this.name);
        rankingClass.SaveAsync((NCMBException e) =>
        {
            if (e != null) // ERROR NCMB
            {
                Debug.Log("ranking send error");
                this.updateRankingResultText(-1, -1, seqRanking, seqAll);
            }
            else
            {
                Debug.Log("ranking send success");
                // After the save, ObjectId holds the record's id, and it is kept for later uploads
                // and queries.
                var oid = rankingClass.ObjectId;
                this.saveRankingId(oid);

                // 登録に成功したら順位取得

                NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("ranking");
                // Rank is the number of scores above the stored hiscore plus one. For example,
                // four higher scores give rank 5. The player's own equal score is not counted.
                query.WhereGreaterThan("score", this.loadHiScore()); // 自分よりも大きいスコアをもらったやつから表示

                query.CountAsync((count, ex) =>
                {
                    if (ex != null) // NCMB ERROR
                    {
                        Debug.Log("ranking get error");
                        this.updateRankingResultText(-1, -1, seqRanking, seqAll);
                    }
                    else
                    {
                        Debug.Log("ranking get success");
                        var rank = count + 1;

                        // total
                        NCMBQuery<NCMBObject> queryAllCount = new NCMBQuery<NCMBObject>("ranking");
                        // Counts every entry, the player's own included.
                        queryAllCount.CountAsync((allCount, eAllCount) =>
                        {
                            if (eAllCount != null)
                            {
                                Debug.Log("ranking allcnt get error");
                                this.updateRankingResultText(-1, -1, seqRanking, seqAll);
                            }
                            else
                            {
                                Debug.Log("ranking allcnt get success");
                                this.updateRankingResultText(rank, allCount, seqRanking, seqAll);
                            }
                        });
                    }
                });
            }
        });
    }

    /// <summary>
    /// Loops forever: each loop waits 0.05 s and then writes a random integer from 0 to 999998.
    /// </summary>
    Sequence counter(Text text)
    {
        Sequence seq = DOTween.Sequence();
        seq.SetLoops(-1);
        seq.PrependInterval(0.05f);
        seq.AppendCallback(() =>
        {
            text.text = Random.Range(0, 999999) + string.Empty;
        });

        return seq;
    }

    /// <summary>
    /// Pads to six digits, so 42 becomes "000042". Larger values get longer.
    /// </summary>
    string getRankingText(int ranking)
    {
        return string.Format("{0:000000}", ranking);
    }

    void updateRankingResultText(int rank, int all, Sequence seqRanking, Sequence seqAll)
    {
        // Every PrependInterval shifts what is already in the sequence, and each callback is
        // appended at the current end. All four callbacks therefore land 2.6 s after start (1.5 +
        // 0.5 + 0.5 + 0.1), with the screenshot request added last.
        Sequence seq = DOTween.Sequence();
        seq.PrependInterval(1.5f);
        seq.AppendCallback(() =>
        {
            seqAll.Pause();
        });
        seq.PrependInterval(0.5f);
        seq.AppendCallback(() =>
        {
            // A negative value from a failed request is shown as "??????".
            if (all < 0)
            {
                this.resultAllText.text = "??????";
            }
            else
            {
                this.resultAllText.text = getRankingText(all);
            }
            seqRanking.Pause();
        });
        seq.PrependInterval(0.5f);
        seq.AppendCallback(() =>
        {
            if (rank < 0)
            {
                this.resultRankText.text = "??????";
            }
            else
            {
                this.resultRankText.text = getRankingText(rank);
            }
        });
        seq.PrependInterval(0.1f);
        seq.AppendCallback(() =>
        {
            ScreenCapture.CaptureScreenshot(IMG_FILENAME);
        });
    }

    /// <summary>
    /// Limits v to the range from min to max. For example, clampf(5, 0, 3) returns 3.
    /// </summary>
    float clampf(float v, float min, float max)
    {
        if (v < min)
        {
            return min;
        }
        else if (max < v)
        {
            return max;
        }

        return v;
    }

    public void dash()
    {
        if (this.state != State.GamePlay)
        {
            return;
        }

        // The fish rises 1.2 units and then flies to where the player stood when dash was called.
        // Only on arrival does the speed boost take effect.
        GameObject salmon = Instantiate(dashSalmonFish, new Vector3(1.5f, -4.0f, 0.0f), Quaternion.identity);

        Sequence seq = DOTween.Sequence();

        seq.Append(salmon.transform.DOMove(new Vector3(0.0f, 1.2f, 1.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
        seq.Append(salmon.transform.DOMove(player.transform.position, 0.5f).SetEase(Ease.Linear));

        seq.AppendCallback(() =>
        {
            Destroy(salmon);
            // The same 0.01 is added here, to the player and to the background, so they keep the
            // same speed.
            this.speed += 0.01f;
            this.player.addSpeed(0.01f);
            this.backGroundGroup.addSpeed(0.01f);

            this.seDash.Play();
            this.addMeter++;
            updatePlayerSpeed();
        });
    }

    /// <summary>
    /// Shows addMeter as thousandths. For example, 12 shows as "00.012m/ms".
    /// </summary>
    void updatePlayerSpeed()
    {
        int scoreA = addMeter / 1000;
        int scoreB = addMeter % 1000;

        playerText.text = string.Format("{0:00}", scoreA) + "." + string.Format("{0:000}m/ms", scoreB);
    }

    /// <summary>
    /// Ignored once the game has ended.
    /// </summary>
    public void jump()
    {
        if (this.state != State.GamePlay)
        {
            return;
        }

        this.player.jump();
        this.seJump.Play();
    }

    public void addScore(int add)
    {
        this.score += add;
    }


    public void gameclear()
    {
        // State changes at once, so input stops before the player's move, jump and result screen
        // that follow.
        this.state = State.GameOver;

        Sequence seq = DOTween.Sequence();
        seq.Append(this.player.transform.DOMove(new Vector3(2.0f, 0.0f, 0.0f), 0.5f).SetEase(Ease.Linear).SetRelative());
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            this.player.jump();
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            this.showResult(true);
        });
    }

    public void gameover()
    {
        this.state = State.GameOver;
        // The result screen starts before the rival animation below plays.
        this.showResult(false);

        this.seDamage.Play();

        // The current tmpHuman enters from behind at x = -5 and runs 7 units right past the
        // stopped player.
        GameObject human = Instantiate(humanObject, new Vector3(-5.0f, -1.5f, 0.0f), Quaternion.identity);

        Human humanComp = human.GetComponent<Human>();
        humanComp.setup(tmpHuman.name, tmpHuman.rank, this.num);
        humanComp.sprite.GetComponent<Animator>().speed = 1.0f + speed;

        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(1.0f);

        seq.Append(humanComp.rankText.transform.DOScale(new Vector3(0.0f, 1.0f, 1.0f), 0.01f).SetEase(Ease.Linear));
        seq.Append(humanComp.nameText.transform.DOScale(new Vector3(0.0f, 1.0f, 1.0f), 0.01f).SetEase(Ease.Linear));
        seq.Append(human.transform.DOMove(new Vector3(7.0f, 0.0f, 0.0f), 1.0f).SetEase(Ease.Linear).SetRelative());
        seq.Append(humanComp.rankText.transform.DOScale(new Vector3(1.4f, 1.4f, 1.0f), 0.2f).SetEase(Ease.Linear));
        seq.Append(humanComp.rankText.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.05f).SetEase(Ease.Linear));
        seq.Append(humanComp.nameText.transform.DOScale(new Vector3(1.4f, 1.4f, 1.0f), 0.2f).SetEase(Ease.Linear));
        seq.Append(humanComp.nameText.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.05f).SetEase(Ease.Linear));

        Sequence shakeSeq = DOTween.Sequence();
        // The moves of -0.5, +1, -1 and +0.5 add up to zero, so the object returns to its start
        // after 0.8 s.
        shakeSeq.Append(shakeObj.transform.DOMove(new Vector3(-0.5f, 0.0f, 0.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
        shakeSeq.Append(shakeObj.transform.DOMove(new Vector3(1.0f, 0.0f, 0.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
        shakeSeq.Append(shakeObj.transform.DOMove(new Vector3(-1.0f, 0.0f, 0.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
        shakeSeq.Append(shakeObj.transform.DOMove(new Vector3(0.5f, 0.0f, 0.0f), 0.2f).SetEase(Ease.Linear).SetRelative());
    }

    public void onFinishNameField()
    {
        // The name is saved locally and uploaded together with the stored hiscore. On success the
        // record id is kept; on an error nothing changes.
        this.name = this.nameInputField.text;

        this.saveRankingName(this.name);

        NCMBObject rankingClass = this.createNCMBObjectRanking(this.name);
        rankingClass.SaveAsync((NCMBException e) =>
        {
            if (e != null) // ERROR NCMB
            {
            }
            else
            {
                var oid = rankingClass.ObjectId;
                this.saveRankingId(oid);
            }
        });
    }

    // エラーの場合は0を返す
    int loadHiScore()
    {
        // Until a hiscore has been saved, this is 0, so any positive score of the first run
        // becomes the hiscore.
        return PlayerPrefs.GetInt(KEY_RUN_HISCORE, 0);
    }

    void saveHiScore(int hiscore)
    {
        PlayerPrefs.SetInt(KEY_RUN_HISCORE, hiscore);
    }

    string loadRankingId()
    {
        // An empty result means no ranking record has been saved yet; callers test for it with
        // IsNullOrEmpty.
        return PlayerPrefs.GetString(KEY_RUN_ID, string.Empty);
    }

    void saveRankingId(string id)
    {
        PlayerPrefs.SetString(KEY_RUN_ID, id);
    }

    string loadRankingName()
    {
        return PlayerPrefs.GetString(KEY_RUN_NAME, string.Empty);
    }

    void saveRankingName(string name)
    {
        PlayerPrefs.SetString(KEY_RUN_NAME, name);
    }

    int loadPlayCnt()
    {
        return PlayerPrefs.GetInt(KEY_RUN_PLAYCNT, 0);
    }

    void savePlayCnt()
    {
        // Read, add one, write: a stored count of 2 becomes 3.
        int cnt = this.loadPlayCnt() + 1;
        PlayerPrefs.SetInt(KEY_RUN_PLAYCNT, cnt);
    }

    public void retry()
    {
        // Reloads the current scene, which rebuilds this controller with its starting values.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void goShare()
    {
        string text = string.Empty;

        // The SystemLanguage enum name decides which hashtag is used.
        string lang = Application.systemLanguage.ToString();

        //日本語の場合
        if (lang == "Japanese")
        {
            text += this.getScoreM(this.score) + " \n#" + HASH_TAG_JP;
        }
        else
        {
            text += this.getScoreM(this.score) + " \n#" + HASH_TAG_EN;
        }

        this.share(text);
    }

    private void share(string msg)
    {
        // Looks for the screenshot under persistentDataPath and adds the app link on a new line of
        // the message.
        var path = Application.persistentDataPath + "/" + IMG_FILENAME;
        SocialConnector.SocialConnector.Share(msg + " \nAndroid-> " + APP_URL, string.Empty, path);
    }

    public void goApp(string url)
    {
        // System.Uri throws on a string that is not an absolute URI. AbsoluteUri gives the
        // normalized form that is opened.
        System.Uri uri = new System.Uri(url);

        this.openBrowser(uri.AbsoluteUri);
    }

    public void goHome()
    {
        SceneManager.LoadScene("MainScene");
    }

    void openBrowser(string url)
    {
        Application.OpenURL(url);
    }
}
