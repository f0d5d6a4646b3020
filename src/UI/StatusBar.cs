/*
 * Drives a level's status bar: an alarm meter that AlarmUp raises and Update lowers every frame, a
 * clock advanced by Timer, timed chat lines, and a health bar for a duel target. Initalize must
 * supply a LevelManager, because without one Start hides the bar and Update and AlarmUp do
 * nothing. The private alarm value is shared between AlarmUp, which raises it and caps it, and
 * Update, which lowers it. As it crosses 0 and 1, Update changes the indicator color, the
 * percentage text, the slider and the icon. The chat line index passed to levelManager.Line
 * depends on alarmOn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Common;
namespace Assets.IntenseTPS.Scripts.UI
{
    // 상태바
    public class StatusBar : MonoBehaviour
    {
        // 레벨 매니저
        public LevelManager levelManager;
        private int _sec; // 초
        private int _min; // 분
        /// <summary>
        /// Counts minutes since the last random reset and is compared with rtime in Timer. Unlike
        /// _min, it goes back to 0 after each reset.
        /// </summary>
        private int __min; // 분 for 랜덤 리셋

        /// <summary>
        /// Units per second subtracted from alarm in Update.
        /// </summary>
        private float deAlarmSpeed;  // 경계 감소속도
        /// <summary>
        /// Set by AlarmUp and cleared in Update once alarm drops below 0. While it is false, alarm
        /// is not decayed.
        /// </summary>
        private bool alarmUpdate; // 경계 수치 업데이트 여부
        [Header("***Alarm***")]
        public Text alarmRatio; // 경계 수치
        public Slider alarmSlider;  // 경계 슬라이더
        public Image alarmImage;  // 경계 아이콘

        public Image alarmIndicator;  // 경계 인디케이터
        public Color alarmColor; //경계 색
        public Sprite alarmIcon;  // 경계 아이콘
        public Sprite stalkIcon;  // 추적 아이콘

        [Header("***Duel***")]
        public GameObject duelPad;  // 듀얼 패드
        public Text healthText;  // 대상 체력 텍스트
        public Slider healthSlider;  // 대상 체력 슬라이더

        [HideInInspector]
        public bool alarmOn;  // 경계 여부

        private float alarm;  // 경계 수치
        private float chattimer; // 채팅 타이머

        private Color notAlarmColor; //경계 안할때 색


        public void Awake()
        {
            // 색 초기화 
            notAlarmColor = alarmIndicator.color;
            deAlarmSpeed = GameManager.deAlarmSpeed;
        }
        // 상태바 초기화
        public void Initalize(LevelManager manager)
        {
            levelManager = manager;
            gameObject.SetActive(true);
            _sec = 0;
            _min = 0;
            __min = 0;
            alarm = 0;
            alarmOn = false;
            chattimer = 0;
            alarmImage.sprite = stalkIcon;

            ColorSet(0);
            if (alarmRatio)
            {
                alarmRatio.text = "0";
            }
            alarmSlider.SetValueWithoutNotify(0);


            // The field's default of 2 applies only until this assignment.
            rtime = manager.RadomResetTime;  // 랜덤 리셋 시간 가져오기

            if (healthSlider)
            {
                healthSlider.value = 1;
            }
            if (healthText)
            {
                healthText.text = "";
            }
            duelPad.SetActive(false);
        }
        public void Start()
        {
            if (!levelManager)
            {
                gameObject.SetActive(false);
                
                return;
            }
        }

        void Update()
        {
            if (!levelManager)
            {
                return;
            }
            // 경계중일때
            if (alarmUpdate)
            {

                // For example, a deAlarmSpeed of 0.5 at 60 fps removes about 0.0083 per frame.
                alarm -= deAlarmSpeed * Time.deltaTime; // 점진적으로 감소


                // 경계 수치 0보다 작을시, 비경계 상태로 전환
                if (alarm < 0)
                {
                    alarm = 0;
                    alarmUpdate = false;
                    ColorSet(alarm);
                    if (alarmRatio)
                    {
                        alarmRatio.text = "0";
                    }
                    alarmSlider.SetValueWithoutNotify(0);
                }
                // 경계 수치 1보다 높을 시
                else if (alarm > 1f && !alarmOn)
                {
                    levelManager.Line(1);
                    // On first passing 1, alarm jumps to the cap. With _alarmMulti at 1 that is
                    // 1.5, so the alarmed state holds until decay brings it back under 1.
                    alarm = 1f + MainUI.Instance._alarmMulti / 2f;
                    alarmOn = true;
                    ColorSet(alarm);
                    if (alarmRatio)
                    {
                        alarmRatio.text = "100";
                    }
                    if (alarmIcon)
                    {
                        alarmImage.sprite = alarmIcon;  // 경계 아이콘
                    }

                    alarmSlider.SetValueWithoutNotify(1);
                }
                // 경계수치 1보다 낮을 시
                else if (alarm < 1)
                {
                    // On the first frame below 1 after an alarm, only the flag and the icon
                    // change. The meter, text and slider catch up on the next frame through the
                    // else branch.
                    if (alarmOn)
                    {
                        levelManager.Line(2);
                        alarmOn = false;
                        if (stalkIcon)
                        {
                            alarmImage.sprite = stalkIcon; // 추적 아이콘
                        }
                    }
                    else
                    {
                        ColorSet(alarm);
                        if (alarmRatio)
                        {
                            // For example, an alarm of 0.437 shows "43".
                            alarmRatio.text = Math.Floor(alarm * 100) + "";
                        }
                        alarmSlider.SetValueWithoutNotify(alarm);
                    }

                }
            }

            // 채팅 창
            chattimer += Time.deltaTime;
            // Line index 0 is sent while calm and 3 while alarmOn. The timer restarts after each
            // line.
            if (chattimer > levelManager.Chatinterval)
            {
                if (!alarmOn)
                {
                    levelManager.Line(0);  // 대기
                }
                else
                {
                    levelManager.Line(3); // 추적
                }
                chattimer = 0;
            }

        }

        // 타이머
        public void Timer()
        {
            _sec++;

            // Each minute, if randomResetObject is not empty, there is a 50% chance that one
            // randomly chosen entry is activated.
            if (_sec == 60)  // 1분 지남
            {
                _min++;
                _sec = 0;
                __min++;

                // 일정 확률로 리셋 오브젝트 생성
                if (levelManager.randomResetObject.Count != 0 && (UnityEngine.Random.Range(0f, 1f) < 0.5f))
                {
                    int r = UnityEngine.Random.Range(0, levelManager.randomResetObject.Count);
                    levelManager.randomResetObject[r].SetActive(true);
                }
            }
            // __min changes only on minute boundaries, so this fires once per rtime minutes. If
            // rtime is 0, it matches on every call.
            if (__min == rtime)  // 랜덤 리셋 시간 지남
            {
                __min = 0;
                levelManager.RadomReset();
            }
        }


        // 경계 수치 높이기
        public void AlarmUp(float _ratio)
        {

            if (!levelManager)
            {
                return;
            }
            // 적군 수가 없을 시 경계 수치 제외
            if (levelManager.EnemyCount == 0 || !levelManager.UseAlarm)
            {
                return;
            }

            //경계 수치 최대치 이상으로 넘지 않게
            if (alarm + _ratio >= 1 + MainUI.Instance._alarmMulti / 2)
            {
                alarm = 1 + MainUI.Instance._alarmMulti / 2;

            }
            else
            {
                alarm += _ratio;

            }

            // 경계 수치가 올라가는 중이면
            if (!alarmUpdate)
            {
                alarmUpdate = true;
            }
        }

        // 색 세팅
        void ColorSet(float _value = 1)
        {
            float ratio;

            // Values above 1 give the full alarm color.
            if (_value > 1)
            {
                ratio = 1;
            }
            else
            {
                ratio = (_value / 1f);
            }

            if (alarmIndicator)
            {
                alarmIndicator.color = Color.Lerp(notAlarmColor, alarmColor, ratio);
            }
        }

        // 듀얼 대상 체력바
        public void Duelhealth(float currentHealth, float maxHealth, bool dead = false)
        {
            // The pad is shown on every call, then hidden again when dead is true.
            if (!duelPad.activeInHierarchy)
            {
                duelPad.SetActive(true);
            }
            if (dead)
            {
                duelPad.SetActive(false);
                return;
            }

            currentHealth = currentHealth < 0 ? 0 : currentHealth;


            if (healthSlider)
            {
                // A maxHealth of 0 is replaced by -0.0001 to avoid dividing by zero. For example,
                // 30 of 120 gives 0.25.
                healthSlider.value = currentHealth / (maxHealth == 0 ? -0.0001f : maxHealth);
            }
            if (healthText)
            {
                // The divisor is at least 1, so 30 of 120 shows "25".
                healthText.text = Mathf.FloorToInt(Mathf.Max(0, currentHealth) / Mathf.Max(1, maxHealth) * 100).ToString();
            }
        }
        [HideInInspector]
        public int rtime = 2; // 랜덤 리셋 시간
    }
}
