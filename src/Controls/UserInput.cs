/*
 * Reads the movement and look axes every frame and dispatches key callbacks that callers register
 * by key name, listen type and a short priority. Registrations with the same name, type and
 * priority share one ButtonEventHolder, and their delegates are appended to it. Update walks the
 * holders from the lowest priority value up, checks each key's state, and invokes the matching
 * holder. When a holder reports that it used the input, holders for the same name and type with a
 * larger priority value are skipped for that frame. AnyInput and the last-input times record
 * whether a consumed button or any mouse motion happened.
 */
using Assets.IntenseTPS.Scripts.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controls
{
    public class UserInput : MonoBehaviour
    {
        /// <summary>
        /// Handler that gets the button's name and listen type and sets _used to say whether it
        /// consumed the input.
        /// </summary>
        public delegate void ButtonEventFireEvent1(ListenButtonArgs _buttonArgs, out bool _used);
        public delegate void ButtonEventFireEvent2();
        /// <summary>
        /// Handler that takes no button info but reports through _used whether it consumed the
        /// input.
        /// </summary>
        public delegate void ButtonEventFireEvent3(out bool _used);

        /// <summary>
        /// Collects every handler registered for one exact combination of button name, listen type
        /// and priority.
        /// </summary>
        private class ButtonEventHolder
        {
            public ButtonEventFireEvent1 _buttonEventFire1;
            public ButtonEventFireEvent2 _buttonEventFire2;
            public ButtonEventFireEvent3 _buttonEventFire3;
            public ListenButtonArgs ButtonArgs { get; private set; }
            public short Priority { get; private set; }

            public ButtonEventHolder(ListenButtonArgs args, short _priority)
            {
                ButtonArgs = args;
                Priority = _priority;
            }

            /// <summary>
            /// Fire1 runs first and may set used. Fire2 runs only if nothing was used yet, and it
            /// cannot mark the input used. Fire3 runs only if used is still false, and its out
            /// value becomes the result. With several subscribers on a multicast delegate, the out
            /// value comes from the last one invoked.
            /// </summary>
            public bool InvokeEvents()
            {
                // 이벤트 실행 됐는지 여부
                bool used = false;

                // ButtonEventFire1 이벤트 실행
                if (_buttonEventFire1 != null)
                {
                    _buttonEventFire1(ButtonArgs, out used);
                }

                // 앞의 이벤트가 사용되지 않았을 때 실행(버튼 정보 필요 x)
                if (!used && _buttonEventFire2 != null)
                {
                    _buttonEventFire2();
                }

                // 앞의 이벤트가 사용되지 않았을 때 실행(사용 여부 반환)
                if (!used && _buttonEventFire3 != null)
                {
                    _buttonEventFire3(out used);
                }

                return used;
            }

        }

        private void Awake()
        {
            // 초기화
            KeyBindFromSave();
        }
        /// <summary>
        /// Passes each saved binding string to DefinedControls.KeyID together with its array index,
        /// so the order of Settings.Instance.keyBinds decides which control each string is assigned
        /// to. Because the method is public, calling it again applies the current Settings values.
        /// </summary>
        public void KeyBindFromSave()
        {
            // 저장된 설정에서 키 정보 받아온 뒤 처리
            string[] keys = Settings.Instance.keyBinds;

            for (int i = 0; i < keys.Length; i++)
            {
                DefinedControls.KeyID(i, keys[i]);
            }
        }

        private void Start()
        {
            // Passes false to the MainUI singleton's Ui method once, after all Awake calls have
            // run.
            GenSingleton<MainUI>.Instance.Ui(false);
        }

        // Input button으로 받은 수평, 수직 축 값
        public float Horizontal { get; private set; }
        public float Vertical { get; private set; }

        public float MouseX { get; private set; }
        public float MouseY { get; private set; }

        // 마지막 Input 받은 시간
        public float LastAnyInputTime { get; private set; }
        public float LastButtonInputTime { get; private set; }
        // 이번 프레임에 Input이 있었는지 여부
        public bool AnyInput { get; private set; }

        /// <summary>
        /// Kept sorted by ascending Priority, so a lower value is checked and invoked first within
        /// Update.
        /// </summary>
        private List<ButtonEventHolder> buttonInputs = new List<ButtonEventHolder>();

        /// <summary>
        /// Reuses the first holder whose name, listen type and priority all match, or creates and
        /// stores a new one. Non-null functions are added with +=, so registering the same function
        /// twice makes it run twice. The list is then re-sorted. OrderBy is stable, so holders with
        /// equal priority keep the order they were registered in. For example, registering at
        /// priority 2 and then at priority 0 leaves the list ordered 0, 2.
        /// </summary>
        private void ListenButton(string _buttonName, ButtonListenType _listenType,
                                    ButtonEventFireEvent1 _function1 = null,
                                    ButtonEventFireEvent2 _function2 = null,
                                    ButtonEventFireEvent3 _function3 = null, short _priority = 0)
        {
            // 이벤트 등록할 빈 클래스 변수
            ButtonEventHolder holder = null;

            foreach (ButtonEventHolder keyEvent in buttonInputs)
            {
                if (keyEvent.ButtonArgs.SameButton(_buttonName, _listenType) && _priority == keyEvent.Priority)
                {
                    // name과 listentype과 우선순위가 일치하면 holder에 해당 값 저장
                    holder = keyEvent;
                    break;
                }
            }


            ButtonEventHolder biHolder;

            // 같은 input이 이미 있다
            if (holder != null)
            {
                biHolder = holder;
            }
            // 저장된거 아무 것도 없음
            else
            {
                // holder를 만들어줌(name, listentype + priority)
                biHolder = new ButtonEventHolder(new ListenButtonArgs(_buttonName, _listenType), _priority);
                buttonInputs.Add(biHolder);
            }

            // holder에 함수 이벤트 주입 
            if (_function1 != null)
            {
                biHolder._buttonEventFire1 += _function1;
            }
            if (_function2 != null)
            {
                biHolder._buttonEventFire2 += _function2;
            }
            if (_function3 != null)
            {
                biHolder._buttonEventFire3 += _function3;
            }

            // 우선순위에 따라 정리 했음
            buttonInputs = buttonInputs.OrderBy(x => x.Priority).ToList();
        }

        //overload
        public void ListenButton(string _buttonName, ButtonEventFireEvent1 _function, ButtonListenType _listenType, short _priority = 0)
        {
            // Each public overload places its delegate in the slot that matches its type, leaving
            // the other two slots null.
            ListenButton(_buttonName, _listenType, _function, null, null, _priority);
        }
        public void ListenButton(string _buttonName, ButtonEventFireEvent2 _function, ButtonListenType _listenType, short _priority = 0)
        {
            ListenButton(_buttonName, _listenType, null, _function, null, _priority);
        }
        public void ListenButton(string _buttonName, ButtonEventFireEvent3 _function, ButtonListenType _listenType, short _priority = 0)
        {
            ListenButton(_buttonName, _listenType, null, null, _function, _priority);
        }

        /// <summary>
        /// Only finds the holder if the same priority used at registration is passed; otherwise
        /// nothing is removed. The holder is dropped from the list once all three delegate slots
        /// are empty, so Update stops polling that key.
        /// </summary>
        private void CancelListenButton(string _buttonName, ButtonListenType _listenType,
                                          ButtonEventFireEvent1 _function1 = null,
                                          ButtonEventFireEvent2 _function2 = null,
                                          ButtonEventFireEvent3 _function3 = null, short _priority = 0)
        {
            // 제거 대상이 될 holder 변수
            ButtonEventHolder holder = null;
            foreach (ButtonEventHolder keyEvent in buttonInputs)
            {
                // 변수의 정보와 입력받은 input 값이 일치하는 것 -> null 이 아님
                if (keyEvent.ButtonArgs.SameButton(_buttonName, _listenType) && keyEvent.Priority == _priority)
                {
                    holder = keyEvent;
                    break;
                }
            }

            // 같은 input이 있다
            if (holder != null)
            {
                // 함수 이벤트를 제거한다
                if (_function1 != null)
                {
                    holder._buttonEventFire1 -= _function1;
                }
                if (_function2 != null)
                {
                    holder._buttonEventFire2 -= _function2;
                }
                if (_function3 != null)
                {
                    holder._buttonEventFire3 -= _function3;
                }

                // 그 결과가 null이 되면 holder를 제거한다
                if (holder._buttonEventFire1 == null && holder._buttonEventFire2 == null && holder._buttonEventFire3 == null)
                {
                    buttonInputs.Remove(holder);
                }
            }
        }

        // overload
        public void CancelListenButton(string _buttonName, ButtonEventFireEvent1 _function, ButtonListenType _listenType, short _priority = 0)
        {
            // Same slot mapping as the ListenButton overloads, so the delegate type must match the
            // one used to register.
            CancelListenButton(_buttonName, _listenType, _function, null, null, _priority);
        }
        public void CancelListenButton(string _buttonName, ButtonEventFireEvent2 _function, ButtonListenType _listenType, short _priority = 0)
        {
            CancelListenButton(_buttonName, _listenType, null, _function, null, _priority);
        }
        public void CancelListenButton(string _buttonName, ButtonEventFireEvent3 _function, ButtonListenType _listenType, short _priority = 0)
        {
            CancelListenButton(_buttonName, _listenType, null, null, _function, _priority);
        }

        private void Update()
        {
            // Input Button에서 주어진 축 값을 받아 Horizontal, Vertical에 저장
            Horizontal = Input.GetAxis(DefinedControls.Horizontal);
            Vertical = Input.GetAxis(DefinedControls.Vertical);

            // 줌인 상태가 아님
            if (!GameManager.zoomIn)
            {
                // Mouse axes are scaled by the normal sensitivity, or by the zoom-in sensitivity
                // below, depending on the GameManager.zoomIn flag read this frame.
                MouseX = Input.GetAxis(DefinedControls.MouseX) * GameManager.mouseSensitivity;
                MouseY = Input.GetAxis(DefinedControls.MouseY) * GameManager.mouseSensitivity;
            }
            // 줌인 상태
            else
            {
                MouseX = Input.GetAxis(DefinedControls.MouseX) * GameManager.mouseSensitivityZoomIn;
                MouseY = Input.GetAxis(DefinedControls.MouseY) * GameManager.mouseSensitivityZoomIn;
            }


            // Set only when a holder actually reported the input as used, not merely when a key
            // condition matched.
            bool keyEventExcute = false;

            // Holders whose handlers consumed the input during this frame; rebuilt every Update.
            List<ButtonEventHolder> notUseButtons = new List<ButtonEventHolder>();

            // 저장된 함수들에 대해 조건문 비교: KeyCode와 Listentype의 이벤트들을 우선순위부터 실행
            for (int i = 0; i < buttonInputs.Count; i++)
            {
                ButtonEventHolder buttonEventHolder = buttonInputs[i];

                // 같은 Input으로 우선순위가 높음을 체크
                bool nouse = false;
                foreach (ButtonEventHolder nus in notUseButtons)
                {
                    // Blocks a holder when a consumed holder with the same name and type has a
                    // strictly smaller priority value. For example, with "f" Down registered at
                    // priorities 0 and 1, if priority 0 fires and returns used, priority 1 is
                    // skipped. If it returns false, priority 1 still runs. Equal priorities always
                    // share one holder, so a strict comparison is enough.
                    if (buttonEventHolder.ButtonArgs.SameButton(nus.ButtonArgs) && nus.Priority < buttonEventHolder.Priority)
                    {
                        nouse = true;
                        break;
                    }
                }
                
                // 우선순위 높으면 실행 X
                if (nouse)
                {
                    continue;
                }

                // 조건에 따른 호출 여부 결정: 조건문으로
                bool execute = false;
                switch (buttonEventHolder.ButtonArgs.ButtonListenType)
                {
                    case ButtonListenType.Down:
                        // Input.GetKeyDown(string) takes a key name, so ButtonName must be a name
                        // Unity's input system accepts.
                        if (Input.GetKeyDown(buttonEventHolder.ButtonArgs.ButtonName))
                        {
                            execute = true;
                        }
                        break;

                    case ButtonListenType.Press:
                        if (Input.GetKey(buttonEventHolder.ButtonArgs.ButtonName))
                        {
                            execute = true;
                        }
                        break;

                    case ButtonListenType.Up:
                        if (Input.GetKeyUp(buttonEventHolder.ButtonArgs.ButtonName))
                        {
                            execute = true;
                        }
                        break;

                    case ButtonListenType.Unpress:
                        // Unpress is true on every frame the key is not held, so its handlers run
                        // continuously while the key is released.
                        if (!Input.GetKey(buttonEventHolder.ButtonArgs.ButtonName))
                        {
                            execute = true;
                        }
                        break;

                    default:
                        break;
                }

                if (execute)
                {
                    // Only a handled result counts. A key that was pressed but not consumed does
                    // not update AnyInput or the button time.
                    if ( buttonEventHolder.InvokeEvents())
                    {
                        notUseButtons.Add(buttonEventHolder);
                        keyEventExcute = true;
                    }
                }
            }


            // Reset every frame so AnyInput reflects only the current Update.
            AnyInput = false;

            // 이벤트 발생 & 시간 갱신
            if (keyEventExcute)
            {
                AnyInput = true;
                LastButtonInputTime = Time.time;
                LastAnyInputTime = Time.time;
            }

            // mouse 시간도 이벤트 갱신
            if (MouseX != 0 || MouseY != 0)
            {
                // Mouse motion updates LastAnyInputTime but not LastButtonInputTime. With zero
                // sensitivity the mouse never counts as input.
                AnyInput = true;
                LastAnyInputTime = Time.time;
            }
        }
    }

    // 들어오는 버튼 정보 관리 클래스 (enum + name = buttonlistenargs)
    public class ListenButtonArgs
    {
        public string ButtonName { get; set; }
        public ButtonListenType ButtonListenType { get; private set; }

        public ListenButtonArgs(string _buttonName, ButtonListenType _buttonListenType)
        {
            ButtonName = _buttonName;
            ButtonListenType = _buttonListenType;
        }

        /// <summary>
        /// Returns false for null instead of dereferencing it.
        /// </summary>
        public bool SameButton(ListenButtonArgs _args)
        {
            return _args != null && SameButton(_args.ButtonName, _args.ButtonListenType);
        }

        public bool SameButton(string buttonName, ButtonListenType _buttonListenType)
        {
            // Uses exact string equality, so key names that differ only in letter case count as
            // different buttons.
            return buttonName == ButtonName && ButtonListenType == _buttonListenType;
        }
    }
}
