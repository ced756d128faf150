/*
 * Runs the hanging-ball mode. Start fits the walls, ground and top to the camera, removes the
 * scene's placeholder ball and board, and wires up the UI and dunk-hit callbacks. It then spawns
 * the first hanging ball and board after m_DelayNextBall. A tap makes the current hanging ball
 * jump and arms an 8-second ForceTimeOut. A hit reported by DunkHitListener goes through
 * OnDunkHitted to DoGetScore, which cancels that timeout, flips m_Direct and schedules the next
 * ball and board on the other side. An active ball entering this object's trigger is retired and
 * leads to CheckGameOver, which may allow one early retry before handing over to the game-over UI.
 */
using UnityEngine;

public class SceneChallengeHange : MyScene
{
    public MainGameUI m_MainGameUI;
    public int m_Score = 0;

    private int m_CountTryAgain = 0;
    private int m_CountDunk = 0;

    private GameObject m_PrefabsHangingBallLeft;
    private GameObject m_PrefabsHangingBallRight;
    private GameObject m_PrefabsBasketBoard;

    public BallController m_CurrentBall;
    public GameObject m_CurrentHangingBall;
    public DunkManager m_CurrentDunk;

    /// <summary>
    /// Holds BallController.MOVE_RIGHT or MOVE_LEFT. ChangeDirect negates it after every score, and
    /// NextBasketBoard multiplies it into the board's x position, so boards alternate sides.
    /// </summary>
    public int m_Direct;

    /// <summary>
    /// Gates taps and CheckGameOver. It turns false at game over, so later timeouts and triggers do
    /// nothing until ResetGameData sets it again.
    /// </summary>
    private bool m_CanPlay = false;


    public bool m_GameOver = false;
    public FitCamera m_FitCamera;

    public float m_Dunk_PosX = 5f;
    public float m_Height = 18f, m_Width = 10f;
    public DunkHitListener m_DunkHitListener;
    public GameObject m_LeftWall, m_RightWall, m_Ground, m_Top;

    /// <summary>
    /// OnDunkHitted updates both counters: m_CountCombo is copied onto each new ball, and
    /// m_PerfectCount adds bonus points for consecutive perfect hits.
    /// </summary>
    private int m_CountCombo =0;
    private int m_PerfectCount = 0;

    public SplashEffect m_SplashEffect;
    public CameraControl m_CameraShake;
    public System.Action<BallHangingController> m_OnNextBall;
    public System.Action<int> m_OnGetScore;


    public float m_DelayNextBall;

    // Start is called before the first frame update
    public void Start()
    {

        base.Start();
        ApplicationConfig.getInstance().m_GameMode = GameConfig.MODE_HANGING;

        SetupScreenAndCamera();

        LoadPrefabs();

        if (GameObject.FindGameObjectWithTag(GameTags.Ball) != null)
        {
            m_CurrentBall = GameObject.FindGameObjectWithTag(GameTags.Ball).GetComponent<BallController>();
        }

        // Removes the hanging ball and board placed in the scene; their replacements come from the
        // delayed NextHangingBall and NextBasketBoard calls below.
        Destroy(m_CurrentHangingBall);
        Destroy(m_CurrentDunk.gameObject);
        ResetGameData();

        m_MainGameUI.ResetUI();
        m_MainGameUI.m_OnTouchScreen = OnTouchScreen;

        if (!ApplicationConfig.getInstance().m_IsTutorial)
            m_MainGameUI.ShowGuide("TAP TO DUNK", 0f, true);
        UpdateScore(0);

        // Dunk hits are routed to OnDunkHitted. The listener is looked up by tag only when the
        // Inspector left it empty.
        if (m_DunkHitListener == null)
        {
            m_DunkHitListener = GameObject.FindGameObjectWithTag(GameTags.DunkHitListener).GetComponent<DunkHitListener>();
        }
        m_DunkHitListener.OnDunkHitted = OnDunkHitted;

        m_MainGameUI.OnContinueGame = OnContinueGame;


        Invoke("NextHangingBall", m_DelayNextBall);
        Invoke("NextBasketBoard", m_DelayNextBall);

    }

    void LoadPrefabs()
    {
        m_PrefabsHangingBallLeft = Resources.Load<GameObject>("Prefabs/GamePlay/balls/Ball_Hanging_Left");
        m_PrefabsHangingBallRight = Resources.Load<GameObject>("Prefabs/GamePlay/balls/Ball_Hanging_Right");
        m_PrefabsBasketBoard = Resources.Load<GameObject>("Prefabs/GamePlay/BasketBoard");
    }

    void ResetGameData()
    {

        m_Score = 0;
        m_CountTryAgain = 0;
        m_PerfectCount = 0;
        m_CountCombo = 0;
        m_Direct = BallController.MOVE_RIGHT;
        m_CanPlay = true;
        UpdateScore(0);
    }

    void SetupScreenAndCamera()
    {
        m_FitCamera.SetupScreenAndCamera();
        // Keeps the board 1 unit inside the visible edge: a visible width of 10 gives 4, later
        // scaled by m_Direct in NextBasketBoard.
        m_Dunk_PosX = (m_FitCamera.widthToBeSeen / 2) - 1f;
        m_Height = m_FitCamera.heightToBeSeen;
        m_Width = m_FitCamera.widthToBeSeen;


        // Side walls sit 1 unit outside each visible edge.
        m_LeftWall.transform.position = new Vector3(-m_FitCamera.widthToBeSeen / 2 - 1f, 0, 0);
        m_RightWall.transform.position = new Vector3(m_FitCamera.widthToBeSeen / 2 + 1f, 0, 0);
        m_Top.transform.position = new Vector3(m_Top.transform.position.x, m_Height, m_Top.transform.position.z);

       
        // The ground and this object, whose trigger OnTriggerStay2D handles, are placed 15 units
        // below the top: a visible height of 18 puts them at y = 3.
        m_Ground.transform.position = new Vector3(m_Ground.transform.position.x, m_Height-15f, m_Ground.transform.position.z);
        transform.position = new Vector3(transform.position.x, m_Height-15f, transform.position.z);
    }



    void OnTouchScreen()
    {
        DoJump();
    }

    void DoJump()
    {
        if (m_CanPlay && m_CurrentHangingBall != null)
        {
            m_CurrentHangingBall.GetComponent<BallHangingController>().DoJump();
            // If no score cancels it within 8 seconds of the jump, ForceTimeOut runs
            // CheckGameOver.
            Invoke("ForceTimeOut", 8f);

        }
    }



    public void RestartGame()
    {
        ResetGameData();
        m_MainGameUI.ResetUI();
        UpdateScore(0);
        m_CanPlay = true;
        NextHangingBall();
    }


    public void CheckGameOver()
    {
       
        if (!m_CanPlay)
            return;

        // Any pending timeout is dropped, because this check takes its place.
        CancelInvoke("ForceTimeOut");


        // Grants one free retry, only when all of these hold: first session, no score yet, no
        // retry used, and at most 5 earlier game overs in this mode. It spawns a new hanging ball
        // 2 seconds later without ending play.
        if (m_Score == 0 && m_CountTryAgain == 0 && GameConfig.GetCountSession() <= 1 && GameConfig.GetCountGameOver(ApplicationConfig.getInstance().m_GameMode) <= 5)
        {
            m_CountTryAgain++;
            m_MainGameUI.ShowGuide("Oh no. Try again!", 2f, true);
            Invoke("NextHangingBall", 2f);
            return;
        }


        // From here play is stopped: taps are ignored and repeated checks return early.
        m_CanPlay = false;

        if (m_CurrentDunk)
        {
            m_CurrentDunk.AnimHide();
        }

        m_MainGameUI.CheckToShowGameOver();
    }



    public void NextBasketBoard()
    {
        if (m_CurrentDunk)
        {
            m_CurrentDunk.AnimHide();
        }

        DunkManager dunk = Instantiate(m_PrefabsBasketBoard).GetComponent<DunkManager>();

        // Mirrors the board horizontally when it goes on the left.
        if (m_Direct == BallController.MOVE_LEFT)
        {
            dunk.transform.localScale = new Vector3(-1, 1, 1);

        }

        dunk.m_DunkHitListener = m_DunkHitListener;

        float currentDunkPercentY = 65f;
        float fixPosX = 0;
        float rotateZ = 0;
        bool hasBoard = true;



        // Integer Random.Range excludes its upper bound, so the height percentage is 55–64 below
        // score 15, 65–84 below 30, and 65–99 after that.
        if (m_Score < 15)
        {
            currentDunkPercentY = Random.Range(55, 65);
        }
        else if (m_Score < 30)
        {
            currentDunkPercentY = Random.Range(65, 85);
        }
        else
        {
            currentDunkPercentY = Random.Range(65, 100);
        }


        m_CountDunk++;
        // From score 15, once m_CountDunk reaches a fresh 2–6 draw, the board is moved inward by
        // 0.5–2.5. It is also tilted by -20 to 19 degrees when the count is at least 4. From score
        // 30 it loses its backboard when Random.Range(1, 4) returns 3, one chance in three. The
        // counter then restarts.
        if (m_Score >= 15 && m_CountDunk >= Random.Range(2, 7))
        {
            if (m_CountDunk >= 4)
            {
                rotateZ = Random.Range(-20, 20);
            }
            if (m_Score >= 30)
            {
                if (Random.Range(1, 4) >= 3)
                {
                    hasBoard = false;
                }
            }
            fixPosX = Random.Range(0.5f, 2.5f);
            m_CountDunk = 0;
        }

        // Here y is measured down from the top by a share of the width: height 18, width 10 and 60
        // percent give y = 18 - 6 = 12.
        Vector3 pos = new Vector3(m_Direct * (m_Dunk_PosX - fixPosX), m_Height - m_Width * (currentDunkPercentY / 100f), 0);
       
        dunk.SetPositionInfo(m_Direct, pos, hasBoard, rotateZ);
        dunk.SetBall(m_CurrentBall);
        dunk.Show();
        m_CurrentDunk = dunk;


    }







    void ChangeDirect()
    {
        m_Direct = -m_Direct;
    }




    public void NextHangingBall()
    {

        // The previous hanging ball and its BallController are destroyed after about 5.5 seconds
        // rather than at once, while the new one is created immediately.
        Destroy(m_CurrentHangingBall, 5.5f);

        if (m_CurrentBall != null)
        {

            BallController bc = m_CurrentBall;
            bc.m_IsActive = false;
            // Retagging means OnTriggerStay2D, which only reacts to GameTags.Ball, ignores the old
            // ball from now on.
            bc.tag = GameTags.BallInactive;
            bc.ResetComboWithDelay(0.5f);


            Destroy(bc.gameObject, 5.45f);


        }



        // MOVE_RIGHT picks the left-hanging prefab; any other value picks the right one.
        m_CurrentHangingBall =  m_Direct == BallController.MOVE_RIGHT  ? Instantiate(m_PrefabsHangingBallLeft) : Instantiate(m_PrefabsHangingBallRight);
        BallHangingController ballHanging = m_CurrentHangingBall.GetComponent<BallHangingController>();
        m_CurrentBall = ballHanging.m_BallController;
        // The scene-level combo is carried onto each new ball.
        m_CurrentBall.m_CountCombo = m_CountCombo;
        if (m_OnNextBall != null)
        {
            m_OnNextBall(ballHanging);
        }

    }





    public void DoGetScore(int score)
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxScore);
        // Scoring stops the 8-second timeout armed by DoJump.
        CancelInvoke("ForceTimeOut");

        m_Score += score;
        UpdateScore(score);
        ChangeDirect();

        if (m_CurrentBall != null)
        {
            // Deactivating the scored ball keeps it from also tripping OnTriggerStay2D.
            m_CurrentBall.m_IsActive = false;
        }

        Invoke("NextHangingBall", m_DelayNextBall);
        Invoke("NextBasketBoard", m_DelayNextBall);

        if (!ApplicationConfig.getInstance().m_IsTutorial)
            m_MainGameUI.HideGuide(true);
        
        if (m_OnGetScore != null)
        {
            m_OnGetScore(score);
        }

    }


    public void UpdateScore(int scoreBonus)
    {
        m_MainGameUI.UpdateScore(m_Score, scoreBonus);
    }




    /// <summary>
    /// Called every physics step while a collider overlaps. Clearing m_IsActive and the tag on the
    /// current ball makes this run once per ball, and CheckGameOver follows 0.2 seconds later
    /// through ForceTimeOut.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {


        if (col.gameObject.CompareTag(GameTags.Ball))
        {
            BallController ball = col.gameObject.GetComponent<BallController>();

            if (ball != null && ball.m_IsActive)
            {

                Destroy(m_CurrentHangingBall, 1.5f);

                if (m_CurrentBall != null)
                {
                    m_CurrentBall.m_IsActive = false;
                    m_CurrentBall.tag = GameTags.BallInactive;
                    m_CurrentBall.ResetComboWithDelay(0.5f);
                    Destroy(m_CurrentBall.gameObject, 1.45f);
                }

                Invoke("ForceTimeOut", 0.2f);

            }


        }


    }

    public void OnDunkHitted(float ballSpeed)
    {
        // Points come from the hit speed, and 2 or more counts as a perfect hit. From the second
        // perfect in a row the streak length is added, so hits worth 2, 2, 2 score 2, 4, 5.
        int point = GameConfig.GetScoreFromSpeed(ballSpeed);

        if (point >= 2)
        {

            CountCombo();
            Color splashColor = Color.white;
            // From a combo of 3 the camera shakes, the splash takes the ball's skin colour and the
            // bolt effect starts.
            if ( m_CountCombo>= 3)
            {
                m_CameraShake.Shake(1.2f,4,20);
                splashColor = m_CurrentBall.m_SkinColor;
                m_CurrentBall.m_BallEffect.StartBoltEffect();
            }

            m_SplashEffect.StartEffect(splashColor);

            ++m_PerfectCount;
            if (m_PerfectCount >= 2)
            {
                point += m_PerfectCount;
            }

        }
        else
        {
            
            // A non-perfect hit ends the streak; the UI is told only if a streak existed.
            if (m_PerfectCount > 0)
            {
                m_MainGameUI.CountCombo();
                
            }
            m_PerfectCount = 0;
            ResetCombo();
        }
        m_MainGameUI.ShowPerfectCount(m_PerfectCount);
        // Both branches end here, so any hit scores and moves on to the next ball.
        DoGetScore(point);
    }



    public void  OnContinueGame(int saveLifeCount)
    {
        // Continuing keeps the score but clears the streaks and the retry, and sets the direction
        // back to MOVE_RIGHT. It then spawns a fresh ball and board.
        int scoreTemp = m_Score;
        ResetGameData();
        m_Score = scoreTemp;
        m_CanPlay = true;
        UpdateScore(0);

        
        Invoke("NextHangingBall", m_DelayNextBall);
        Invoke("NextBasketBoard", m_DelayNextBall);

        CancelInvoke("ForceTimeOut");
    }

    public void CountCombo()
    {
        ++m_CountCombo;
    }

    public void ResetCombo()
    {
        m_CountCombo = 0;
    }

    /// <summary>
    /// Invoked by name, so renaming it breaks the Invoke and CancelInvoke strings.
    /// </summary>
    void ForceTimeOut()
    {
        CheckGameOver();
    }

}
