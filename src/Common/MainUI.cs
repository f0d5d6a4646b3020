/*
 * Runs the game's shared screen layer from one singleton component: the HUD and menu canvas, click
 * and background-music audio, a guide line from the player to a target, a directional hit ring, a
 * kill-reward counter, a hover tooltip and a 3D item preview rendered into a texture. Other code
 * calls its static helpers through Instance, while Update does the per-frame work: the tooltip and
 * preview follow the mouse, the guide line's player end tracks the player, and the hit ring and
 * no-hit tip fade out. Timed resets are coroutines that wait in real time, so they are not
 * stretched by slow motion. StartPlayerUi must set the player before the guide line or hit ring
 * are used. It also parses dash-separated gun ID strings, and WindowBase gives windows a fade-in
 * and fade-out, bring-to-front on click, and a drag that glides back inside the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using IngameDebugConsole;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.UI;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;

namespace Assets.IntenseTPS.Scripts.Common{
/// <summary>
/// Of the static members that use Instance, only UiSound checks it first, so the others need the
/// scene object to exist.
/// </summary>
public class MainUI : GenSingleton<MainUI>
 {

    //hud
    static int modint = 0;
    static int campint = 0;
    public static float _deadlevel = -2f;
    private CanvasGroup canvasGroup;
    [Header("****saveTag****")]
    public Transform tagPlane;
    public SaveTag tagPrefab;


    [Space]
    [Header("****diffcult****")]
    public Text diffcultname;
    public Image diffcultImg;
    public Color soeasyColor;
    public Color easyColor;
    public Color normalColor;

    // line
    private LineRenderer lineRenderer;
    [Space]
    private float time;
    private Vector3[] path;
    /// <summary>
    /// Guide line points: index 0 is the target and index 1 is the player end that Update replaces.
    /// </summary>
    private List<Vector3> pos = new List<Vector3>();
    /// <summary>
    /// Factor applied to every ratio passed to Alarm before it reaches the status bar; 1 leaves the
    /// ratio unchanged.
    /// </summary>
    [HideInInspector] public float _alarmMulti=1f;
    [Space]
    public MiniMap miniMap;
    public StatusBar statusBar;
    public CanvasGroup hudGroup;
    //UI win
    public WindowBase newGame;
    public AchievementWindow achievementWindow;
    public SettingWindow settingWindow;
    public SummarWindow summarWindow;
    public DialogueWindow dialogueWindow;
    public ModWindow modWindow;
    //widget
    public Text followTip;
    public CanvasGroup backgroud;

    [Header("***def endings***")]
    public PlotEnding hunmanDown;

    //ui sound
    [Header("***def ui sound, start on click1***")]
    public AudioClip hove;
    public AudioClip click1;
    public AudioClip click2;
    public AudioClip waring1;
    public AudioClip waring2;
    public AudioClip waring3;
    public AudioClip collcet1;
    public AudioClip collcet2;
    public AudioClip heal;
    [Space]
    public AudioClip TimeResetAudio;
    public AudioClip TimeStopAudio;
    public AudioClip hitAudio;
    public AudioSource BgmAudioSource;
    private AudioSource AudioSource;

    [Space]
    public string ReconDescribe;

    [Header("***item veiwer***")]
    public Camera renderCamera;
    public Transform itemPt;
    public Light renderLight;
    public RawImage veiwerImage;

    [Header("***hit ring***")]


    public CanvasGroup HitGrop;
    public Color HitColor;
    public Color NoHitColor;
    public List<CamShakerBase> HitCamShakers;

    public CanvasGroup noHitGrop;
    /// <summary>
    /// Remaining no-hit tip time, also used directly as the tip's alpha, so a value of 1 fades out
    /// over one real second.
    /// </summary>
    public float _nohitTip;
    /// <summary>
    /// Full item ID queued for the hover preview; an empty string means nothing is queued.
    /// </summary>
    [HideInInspector] private string itemViewerID = "";

    [HideInInspector] public UserInput userInput;
    [HideInInspector] public Transform player;
    [HideInInspector] public LevelManager levelManager;


    #region UI

    /// <summary>
    /// Hover time before the preview appears, counted in scaled seconds.
    /// </summary>
    private float timer;
    GameObject itemInDisplay;
    bool fTipNeedUpdate;
    bool HitRingUpdate;
    bool TipLineUpdate;
    Coroutine tipLineReset;
    /// <summary>
    /// Last texture made by RenderGoTex, kept so the next render can destroy it.
    /// </summary>
    Texture2D goTex;
    /// <summary>
    /// Kill rewards summed since the kill-reward panel was last shown; KillrewardReset clears it.
    /// </summary>
    float lastkillreward = 0;

    /// <summary>
    /// Euler angles of the direction from the camera toward the last hit source.
    /// </summary>
    Vector3 HitAngle;
    [Header("kill reply")]
    public CanvasGroup KillCrop;
    public Text killrewardText;

    [Header("****save tip ****")]
    public CanvasGroup saveCrop;
    public Text levelIdText;
    public Text charaterIdText;

    [Header("****other ****")]
    public Slider loadSlider;

    public Text mapname;
    public Image mapicon;

    public GameObject loadTip;
    public GameObject pasTip;

    public Text modnum;
    public Text campnum;

    public Text version;
    public Toggle eng;

    /// <summary>
    /// The component lookups and HUD hiding run only while the base's loaded flag is false; the hit
    /// rings are cleared on every Awake, before the base class runs.
    /// </summary>
    protected override void Awake()
    {
        if (!loaded)
        {
            lineRenderer = GetComponent<LineRenderer>();
            AudioSource = GetComponent<AudioSource>();
            canvasGroup = GetComponent<CanvasGroup>();
            ActiveHud(false);
            version.text = Application.version;
        }
        
        HitGrop.alpha = 0;
        noHitGrop.alpha = 0;

        base.Awake();
    }

    /// <summary>
    /// Bumps one of the two static counters and writes it as "+N": the first call shows "+1", the
    /// second "+2".
    /// </summary>
    public static void AddModNum(bool iscamp=false)
    {
        if (!iscamp)
        {
            modint+=1;
            Instance.modnum.text = "+"+ modint;
        }
        else
        {
            campint += 1;
            Instance.campnum.text = "+" + campint;
        }
    }

    /// <summary>
    /// Sets the global language flag, notifies onlanguageChange listeners if any are subscribed,
    /// then stores the choice in the settings file.
    /// </summary>
    public void ChangeLang(bool _eng)
    {
        GameManager.english = _eng;
        if (GameManager.Instance.onlanguageChange != null)
        {
            GameManager.Instance.onlanguageChange(_eng);
        }
        Settings.Instance.english = _eng;
        Settings.Instance.SaveToFile();
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays the same while the
    /// loop runs and every child is reached.
    /// </summary>
    public void ClearSaveTag()
    {
        if (tagPlane.childCount != 0)
        {
            for (int i = 0; i < tagPlane.childCount; i++)
            {
                Destroy(tagPlane.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Spawns a tag under tagPlane, filled from the campaign's image, name, description and entry
    /// code plus the given position and date strings.
    /// </summary>
    public void AddASaveTag(Campaign _ca,string _pos,string _date)
    {
        SaveTag saveTag = Instantiate<SaveTag>(tagPrefab, tagPlane);
        saveTag.SetSaveTag(_ca.campaignImage, _ca.CampaignName, _ca.CampaignDescribe, _pos, _ca.newGameEnrtanCode, _date);
    }

    /// <summary>
    /// active ui and lock player
    /// </summary>
    public static void ActiveMainUI(bool _Active)
    {
        // Hiding also closes the settings window, calls SetFormSave on it, closes the debug log if
        // it is open (Key toggles it) and fully closes the mod window.
        Instance.Ui(_Active);
        if (!_Active)
        {
            Instance.settingWindow.WindowClose();
            Instance.settingWindow.SetFormSave();
            if (DebugLogManager.instance.isLogWindowVisible)
            {
                DebugLogManager.instance.Key();
            }
            Instance.modWindow.FullyColos();
        }

    }

    /// <summary>
    /// active hud ui display
    /// </summary>
    public static void ActiveHud(bool _Active)
    {
        // Only the HUD group's alpha changes; blocksRaycasts and interactable are left alone. The
        // level manager, when assigned, updates only while the HUD is shown.
        if (Instance.statusBar.levelManager)
        {
            Instance.statusBar.levelManager.needUpdate = _Active;
        }

        if (_Active)
        {
            Instance.hudGroup.alpha = 1;
        }
        else
        {
            Instance.hudGroup.alpha = 0;
        }
    }

    /// <summary>
    /// active line to lead player, line end will be set a new time
    /// </summary>
    public void ActiveTipLine(Vector3 target,bool open = true)
    {
        // Closing clears the points and stops the per-frame line update.
        if (!open)
        {
            TipLineUpdate = false;
            lineRenderer.enabled = open;
            pos.Clear();
            return;
        }
        // A line that is already showing is replaced, not extended, so pos holds exactly two
        // points while the line runs.
        if (TipLineUpdate)
        {
            TipLineUpdate = false;pos.Clear();
        }

        pos.Add(target);
        // The player end starts at the raw position; Update later raises it by one unit.
        pos.Add(player.position);
        path = pos.ToArray();

        lineRenderer.SetPositions(path);

        lineRenderer.enabled = true;
        TipLineUpdate = true;
        //new time
        if (tipLineReset != null) StopCoroutine(tipLineReset);
        tipLineReset = StartCoroutine(TipLineReset());
    }

    /// <summary>
    /// Showing forces full alpha, while hiding zeroes alpha only if it is exactly 1, so a partly
    /// faded value is left as is. Raycast blocking and interactivity always follow _show, and
    /// Update opens the debug console only while the canvas is interactable.
    /// </summary>
    public void Ui(bool _show)
    {
        if (_show)
        {
            canvasGroup.alpha = 1.0f;
        }
        else if (canvasGroup.alpha == 1)
        {
            canvasGroup.alpha = 0;
        }
        canvasGroup.blocksRaycasts = _show;
        canvasGroup.interactable = _show;

    }

    /// <summary>
    /// load by login plyer
    /// </summary>
    public void StartPlayerUi(Transform _player)
    {
        // Needed before ActiveTipLine, which reads player's position, and before Hit, which
        // returns early without a player.
        player = _player;
    }



    #endregion maip ui

    #region sence ui

    public static void UiSound(AudioClip audio)
    {
        // Silently ignores a null clip or a missing instance, so callers can pass clips that were
        // never assigned.
        if (!audio || !Instance) return;

        Instance.AudioSource.PlayOneShot(audio);
    }

    public void LoadInStart(string pos,bool newgame)
    {
        // Ignored while a map is loading. Otherwise it plays the click, covers the screen with the
        // background, and stops music and dialogue, then closes the windows before handing pos and
        // newgame to the game manager.
        if (GameManager.mapLoading)
        {
            return;
        }
        DefaultSound(0);
        summarWindow.WindowClose();
        backgroud.alpha=1f;
        Bgm(null, false);
        dialogueWindow.ForceClear();
        GenSingleton<MainUI>.Instance.newGame.WindowClose();
        GameManager.LoadSavedLevel(pos, newgame);
    }

    public void BackToMainMuen()
    {
        // Ignored while loading or when already at the main menu; the pause is cleared before
        // returning to the menu.
        if (GameManager.mapLoading)
        {
            return;
        }
        if (GameManager.mainMuen)
        {
            return;
        }
        backgroud.alpha = 1f;
        Bgm(null, false);
        dialogueWindow.ForceClear();
        GameManager.GamePased(false);
        GameManager.BackToMainMuen();
    }

    public static void UiLog(string txt)
    {
        GenSingleton<MainUI>.Instance.dialogueWindow.ShowSimpleLog(txt);
    }

    public static void Bgm(AudioClip bgm,bool _loop=false)
    {
        // A null clip stops playback and clears the source; otherwise the new clip replaces
        // whatever was playing and loops only when asked.
        if (!bgm)
        {
            GenSingleton<MainUI>.Instance.BgmAudioSource.Stop();
            GenSingleton<MainUI>.Instance.BgmAudioSource.clip = null;
            return;
        } 
        GenSingleton<MainUI>.Instance.BgmAudioSource.loop = _loop;
        GenSingleton<MainUI>.Instance.BgmAudioSource.clip = bgm;
        GenSingleton<MainUI>.Instance.BgmAudioSource.Play();
    }

    public void DefaultSound(int _type)
    {
        if (!AudioSource) return;
        AudioClip clip = click1;
        // Type codes map to clips as 0 click1, 1 click2, 2 waring1, 3 collcet1, 4 collcet2, 5
        // waring2, 6 waring3 and 7 heal; any other code plays click1.
        switch (_type)
        {
            case 0:
                clip = click1;
                break;
            case 1:
                clip = click2;
                break;
            case 2:
                clip = waring1;
                break;
            case 5:
                clip = waring2;
                break;
            case 6:
                clip = waring3;
                break;
            case 3:
                clip = collcet1;
                break;
            case 4:
                clip = collcet2;
                break;
            case 7:
                clip = heal;
                break;
        }

        AudioSource.PlayOneShot(clip);
    }

    void Update()
    {
      

        if (fTipNeedUpdate)
        {
            // Moves the tooltip's parent, so the whole tooltip panel follows the mouse.
            followTip.transform.parent.position = Input.mousePosition;
        }

        if (TipLineUpdate)
        {
            time += Time.deltaTime;

            // Limits the line update to about 20 times a second; index 1 is the player end, which
            // is swapped for the current position raised by one unit.
            if (time > 0.05f)
            {
                //line left time
                pos.RemoveAt(1);
                pos.Add(player.position+new Vector3( 0f,1f, 0f));

                path = pos.ToArray();

                lineRenderer.SetPositions(path);
                time = 0f;
            }
        }
        //hit
        if (HitRingUpdate)
        {
            // Each frame alpha moves toward 0 by a factor of 0.6 times real delta. At 60 fps it
            // drops about 1% a frame, so going from 1 to below 0.1 takes about 229 frames, near
            // 3.8 s, after which it snaps to 0.
            HitGrop.alpha = Mathf.Lerp(HitGrop.alpha, 0f, 0.6f * Time.unscaledDeltaTime);

            // Recomputed each frame so the ring keeps pointing at the hit source as the camera
            // turns; only the yaw difference is used, as a negative z rotation.
            Vector3 _hitRotate = HitAngle - PlayerSlot.Instance.tpsCamera.transform.eulerAngles;
            HitGrop.transform.eulerAngles = new Vector3(0f, 0f, -_hitRotate.y);


            if (HitGrop.alpha < 0.1f)
            {
                HitRingUpdate = false;
                HitGrop.alpha = 0f;
            }
        }

        if (Input.GetKeyDown(Controls.DefinedControls.Console))
        {
            if (canvasGroup.interactable)
            {
                DebugLogManager.instance.Key();
            }
        }


        // While a preview is queued and none is shown, the timer counts scaled time, and the
        // preview opens once it passes 0.7 s of hover.
        if (itemViewerID!="")
        {
            if (!itemInDisplay)
            {
                if (timer > 0.7f)
                {
                    ItemViewerActive(true);
                }
                else
                {
                   timer+= Time.deltaTime;
                }
            }
            
        }

        if (itemInDisplay)
        {
            // The preview image follows the mouse whenever a preview object exists.
            veiwerImage.transform.position = Input.mousePosition;
        }

        // _nohitTip counts down in real time and is used as the tip's alpha; once it reaches 0 the
        // alpha is zeroed a single time.
        if(_nohitTip>0)
        {
            noHitGrop.alpha = _nohitTip;
            _nohitTip -= Time.unscaledDeltaTime;
        }
        else
        {
            if(noHitGrop.alpha!=0)
            {
                _nohitTip = 0;
                noHitGrop.alpha = 0f;
            }
        }

        
    }

    /// <summary>
    /// Scales the alarm ratio by _alarmMulti: a ratio of 0.5 with a multiplier of 2 sends 1 to the
    /// status bar.
    /// </summary>
    public void Alarm(float _ratio)
    {
        if (statusBar)
        {
            statusBar.AlarmUp(_ratio* _alarmMulti);
        }
    }

    public void FollowTip(string _text)
    {
        // Text may hold two variants split by '/'. "Ouvrir/Open" shows "Open" in English and
        // "Ouvrir" otherwise, and text without '/' is shown whole either way. An empty string
        // hides the tooltip.
        if (_text != "")
        {
            var splitTip = _text.Split('/');
            followTip.transform.parent.gameObject.SetActive(true);
            if(GameManager.english && splitTip.Length > 1)
            {//english
                followTip.text=splitTip[1];
            }
            else
            {
                followTip.text = splitTip[0];
            }
            fTipNeedUpdate = true;

            UiSound(hove);
        }
        else
        {
            followTip.transform.parent.gameObject.SetActive(false);
            fTipNeedUpdate = false;
        }
    }

    /// <summary>
    /// Queues an item for the hover preview and restarts the 0.7 s delay that Update counts.
    /// </summary>
    public void ItemViewerPrepare(string _fullid)
    {
        itemViewerID = _fullid;
        timer = 0;
    }

    /// <summary>
    /// Opening builds the preview object and renders it once into a texture; closing destroys the
    /// object and clears the queued ID and the timer.
    /// </summary>
    public void ItemViewerActive(bool active)
    {
        renderLight.gameObject.SetActive(active);
        veiwerImage.gameObject.SetActive(active);

        if (active)
        {
            PutItemInto();

            veiwerImage.texture = RenderGoTex();
        }
        else
        {
            if (itemInDisplay)
            {
                itemInDisplay.SetActive(false);
                Destroy(itemInDisplay);
            }

            itemViewerID = "";
            timer = 0;
        }
    }

    /// <summary>
    /// Same as ItemViewerActive but for a given prefab; null hides and destroys the shown copy
    /// without touching the queued ID.
    /// </summary>
    public void PatchViewer(GameObject _pat)
    {
        if (_pat) 
        {
            renderLight.gameObject.SetActive(true);
            veiwerImage.gameObject.SetActive(true);

            PutItemInto(_pat);

            veiwerImage.texture = RenderGoTex();
        }
        else
        {
            renderLight.gameObject.SetActive(false);
            veiwerImage.gameObject.SetActive(false);
            if (itemInDisplay)
            {
                itemInDisplay.SetActive(false);
                Destroy(itemInDisplay);
            }
        }

       
    }
    public void PutItemInto(GameObject _pat = null)
    {
        // A given prefab is copied under itemPt, turned 90° about y and scaled by 4.
        if (_pat)
        {
            itemInDisplay = Instantiate(_pat, itemPt); 
            itemInDisplay.transform.localEulerAngles = new Vector3(0f,90f,0f);
            itemInDisplay.transform.localScale *= 4 ;
        }
        else if (itemViewerID!="")
        {
            // Otherwise the queued full ID is split, so "12-3-0-5" gives item 12 and gun ID
            // "-3-0-5"; if no item prefab matches, nothing is shown.
            int id;
            string _rawGunId;
            GetItemIDFormGunID(itemViewerID, out id,out _rawGunId);
            InventoryItem inventoryItem = ItemPrefabDictionary.GetItemFromDictionary(id);
            if (!inventoryItem) return;
            itemInDisplay= Instantiate(inventoryItem.gameObject, itemPt);
            itemInDisplay.transform.localScale *= inventoryItem.DisplayScal;

            // Kinematic, so physics does not move the preview copy.
            Rigidbody rb = itemInDisplay.GetComponent<Rigidbody>();
            if (rb) rb.isKinematic = true;

            //gun set
            RangedWeapon weapon = itemInDisplay.GetComponent<RangedWeapon>();
            if (weapon)
            {
                // Ranged weapons get the part of the full ID after the item number as their GunID.
                weapon.GunID = _rawGunId;
                weapon.SetInt(false);
            }
        }
    }


    Texture2D RenderGoTex()
    {
        // Needs renderCamera.targetTexture to be set. The camera renders once, and the result is
        // copied from the active render texture into a new Texture2D on each call, which
        // replaces (and destroys) the previous call's one.
        RenderTexture activeRenderTexture = renderCamera.targetTexture;
        RenderTexture previousActive = RenderTexture.active;
        renderCamera.Render();
        // ReadPixels reads from whatever RenderTexture.active is, so the camera target must be
        // active for the copy; the earlier value is put back once the pixels are read.
        RenderTexture.active = activeRenderTexture;

        Texture2D texture = new Texture2D(activeRenderTexture.width, activeRenderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0, 0, activeRenderTexture.width, activeRenderTexture.height), 0, 0);
        texture.Apply();
        RenderTexture.active = previousActive;
        if (goTex) Destroy(goTex);
        goTex = texture;

        return texture;
    }

    public void Hit(Vector3 _hitFrom = new Vector3(), bool ishurt=true)
    {
        // Without a player nothing happens. A hurting hit uses HitColor and a random shake from
        // HitCamShakers, and any other hit uses NoHitColor with no shake.
        if (!player) return;
        Image _img = HitGrop.GetComponent<Image>();
        if (ishurt)
        {
            _img.color = HitColor;
            if (HitCamShakers.Count != 0)
            {
                int id = UnityEngine.Random.Range(0, HitCamShakers.Count);
                PlayerSlot.Instance.tpsCamera.AddCameraShake(HitCamShakers[id]);
            }

        }
        else
        {
            _img.color = NoHitColor;
        }
 
        // The default zero vector aims at the world origin. The ring's z rotation is the negated
        // yaw difference, so a source at yaw 90° with the camera at yaw 0° turns the ring to -90°,
        // and Update then fades it from full alpha.
        HitAngle = Quaternion.LookRotation(_hitFrom - PlayerSlot.Instance.tpsCamera.transform.position).eulerAngles;
        Vector3 _hitRotate = HitAngle - PlayerSlot.Instance.tpsCamera.transform.eulerAngles;
        HitGrop.transform.eulerAngles = new Vector3(0f, 0f, -_hitRotate.y);

        HitRingUpdate = true;
        HitGrop.alpha = 1;

    }

    public static void TargetHit(int _type,float _killreward)
    {
        // Type 0 and unknown types do nothing, 1 plays the hit sound and 2 counts a kill. When the
        // alarm is off the reward is doubled first, so 0.25 becomes 0.5.
        if (_type == 0) return;
        if (!GenSingleton<MainUI>.Instance.statusBar.alarmOn)
        {
            _killreward *= 2;
        }

        switch (_type)
        {
            case 1:
                //normal hit
                UiSound(GenSingleton<MainUI>.Instance.hitAudio);
                break;
            case 2:
                GenSingleton<MainUI>.Instance.Kill(_killreward);

                break;
        }
    }

    public void Kill(float _killreward)
    {
        // Gives the reward to the player and adds it to a running total shown as total times 100:
        // kills worth 0.5 and then 0.25 within the window show "+50" and then "+75".
        PlayerSlot.Instance.KillReward(_killreward);

        GenSingleton<MainUI>.Instance.DefaultSound(6);

        lastkillreward += _killreward;

        killrewardText.text = "+"+(lastkillreward*100f).ToString();

        // The reset starts only when the panel is hidden, so the 3-second window runs from the
        // first kill of a streak, and later kills within it add to the same total.
        if(KillCrop.alpha==0)
        {
            KillCrop.alpha = 0.8f;
            StartCoroutine(KillrewardReset());
        }


    }

    public void SaveTip(int _posid,string _code,bool _save=true)
    {
        // Shows the campaign ID with either the position ID or a not-saved note, plus the
        // character file code, for 5 real seconds.
        saveCrop.alpha = 0.8f;
        if (_save)
        {
            levelIdText.text = "campaignData id:" + GameManager.Instance.campaign.campaignId + ",posData id:" + _posid;
        }
        else
        {
            levelIdText.text = "campaignData id:" + GameManager.Instance.campaign.campaignId + ",posData not save";
        }
        charaterIdText.text = "character file:" + _code;
        StartCoroutine(SaveReset());
    }

    public void ShowDiffcult(int id)
    {
        // 0 shows Arcade, 1 Easy and 2 Normal; any other ID shows N/A with the normal color.
        switch (id)
        {
            case 0:
                diffcultname.text = "Arcade";
                diffcultImg.color = soeasyColor;
                break;
            case 1:
                diffcultname.text = "Easy";
                diffcultImg.color = easyColor;
                break;
            case 2:
                diffcultname.text = "Normal";
                diffcultImg.color = normalColor;
                break;
            default:
                diffcultname.text = "N/A";
                diffcultImg.color = normalColor;

                break;
        }
    }


    //gun

    public static List<int> GetPartsFromGunID(string _gunid)
    {
        //remove first char
        _gunid= _gunid.Substring(1);

        // The remaining dash-separated numbers become the part list, so "-3-0-5" gives [3, 0, 5].
        string[] _getPs = _gunid.Split(new char[] { '-' });
        List<int> _result = new List<int>();

        for (int i = 0; i < _getPs.Length; i++)
        {
            int _p;
            // A part that does not parse becomes 0, because TryParse sets its out value to 0 on
            // failure.
            int.TryParse(_getPs[i], out _p);
            _result.Add(_p);
        }

        return _result;
    }
    /// <param name="_rawgunid">include "-"</param>
    public static void GetItemIDFormGunID(string _fullid,out int _item,out string _rawgunid)
    {
        // The item number is whatever comes before the first dash: "12-3-0-5" gives 12 and
        // "-3-0-5", an unparsable prefix gives 0, and with no dash the gun ID comes back empty.
        string[] _result = _fullid.Split(new char[] { '-' });

        int.TryParse(_result[0], out _item);

        _rawgunid = _fullid.Substring(_result[0].Length);//include "-"
    }

    public static string GetGunIDFromPart(string _oldgunid, int partIndex, int partid)
    {
        // Replaces one part and rebuilds the ID with a leading dash, so "-3-0-5" with index 1 and
        // part 7 gives "-3-7-5"; partIndex must fall inside the part list.
        List<int> _p = GetPartsFromGunID(_oldgunid);
        _p[partIndex] = partid;

        string _new = _p[0].ToString();

        for (int i = 1; i < _p.Count; i++)
        {
            _new += "-" + _p[i].ToString();
        }
        return ("-"+_new);
    }

    public static List<int> ListUnion(List<int> A,List<int> B)
    {
        // Adds each value of B that A lacks into A itself, in B's order, and returns A; B is
        // unchanged and duplicates already in A stay.
        for (int i = 0; i < B.Count; i++)
        {

            if (!A.Contains(B[i]))
            {
                A.Add(B[i]);
            }

        }
        return A;
    }
    #endregion

    #region time
    public void TimeEffect()
    {
        // Only one slow-motion effect applies at a time. A scale at or below 0.4, this effect's
        // own or one set elsewhere, is left alone.
        if(Time.timeScale <= 0.4f)
        {
            return;
        }
        UiSound(TimeStopAudio);
        Time.timeScale = 0.4f;
        StartCoroutine(RestTimeSpeed());
    }

    public IEnumerator RestTimeSpeed()
    {
        // Waits 5 real seconds, so the 0.4 scale does not stretch the wait. If the scale was
        // lowered below 0.4 in the meantime it ends at 0.3, otherwise at normal speed 1.
        yield return new WaitForSecondsRealtime(5f);

        if (Time.timeScale < 0.4f)
        {
            Time.timeScale = 0.3f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        UiSound(TimeResetAudio);
    }
    #endregion

    #region reset
    public IEnumerator TipLineReset()
    {
        // Closes the guide line after 30 real seconds unless ActiveTipLine restarts the wait
        // first.
        yield return new WaitForSecondsRealtime(30f);
        GenSingleton<MainUI>.Instance.ActiveTipLine(new Vector3(),false);
    }

    public IEnumerator KillrewardReset()
    {
        // Ends the kill streak by clearing the total and hiding the panel, which lets the next
        // kill start a new reset.
        yield return new WaitForSecondsRealtime(3f);
        lastkillreward = 0;
        GenSingleton<MainUI>.Instance.KillCrop.alpha = 0f;
    }

    public IEnumerator SaveReset()
    {
        // Hides the save tip after 5 real seconds.
        yield return new WaitForSecondsRealtime(5f);
        GenSingleton<MainUI>.Instance.saveCrop.alpha = 0;
    }

    #endregion


}

/// <summary>
/// 窗口基类
/// </summary>
public class WindowBase : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Set in Awake; its interactable flag also serves as the window's open state.
    /// </summary>
    [HideInInspector] public CanvasGroup canvasGroup;
    private RectTransform windowTransform;
    /// <summary>
    /// Fade speed: alpha changes by LaodSpeed per real second, so 1 takes one second and 2 takes
    /// half a second.
    /// </summary>
    public float LaodSpeed = 1f;

    /// <summary>
    /// True while a fade in or out is running; onClose picks the direction.
    /// </summary>
    private bool needup;
    private bool isWindowBeingDragged;//是否在拖动
    private bool onClose;//正在关闭中
    /// <summary>
    /// Fade progress from 0 to just past 1, reset to 0 when a fade ends.
    /// </summary>
    private float fade;//渐变
    private IEnumerator moveToPosCoroutine;//移动窗口的协程
    private Vector2 offset;

    /// <summary>
    /// 组件初始化
    /// </summary>
    public virtual void Awake()
    {
        this.canvasGroup = base.GetComponent<CanvasGroup>();
        this.windowTransform = (RectTransform)base.transform;
    }

    #region 窗口开关
    /// <summary>
    /// 关闭窗口
    /// </summary>
    public virtual void WindowClose()
    {
        // Only an interactable window can close. Input is cut at once while Update fades the alpha
        // out, and a window still fading in is not interactable yet, so a close at that point is
        // ignored.
        if (!this.canvasGroup.interactable)
        {
            return;
        }
        this.canvasGroup.interactable = false;
        this.canvasGroup.blocksRaycasts = false;

        this.isWindowBeingDragged = false;
        this.onClose = true;

        needup = true;
    }

    /// <summary>
    /// 开启窗口
    /// </summary>
    public virtual void WindowShow()
    {
        // A window that is not interactable starts fading in with a click sound, and either way
        // the window moves to the front; it becomes interactable only when the fade finishes.
        if (!this.canvasGroup.interactable)
        {
            needup = true;
            MainUI.Instance.DefaultSound(0);
            this.windowTransform.SetAsLastSibling();
        }
        else
        {
            this.windowTransform.SetAsLastSibling();
        }
    }
    #endregion

    /// <summary>
    /// 组件定时更新（播放动画）
    /// </summary>
    public virtual void Update()
    {
        // Uses unscaled time, so windows fade even while the game is paused or slowed.
        if (needup)
        {
            if (!onClose)
            {
                fade += 1f * Time.unscaledDeltaTime *LaodSpeed;

                this.canvasGroup.alpha = fade;

                if (fade > 1f)
                {
                    // Input is enabled only here, once the window has fully faded in.
                    this.canvasGroup.interactable = true;
                    this.canvasGroup.blocksRaycasts = true;
                    fade = 0;
                    needup = false;
                }
            }
            else
            {
                fade += 1f * Time.unscaledDeltaTime * LaodSpeed;

                this.canvasGroup.alpha = 1-fade;

                // Closing ends with alpha at or below 0 and input already disabled.
                if (fade > 1)
                {
                    onClose = false;
                    fade = 0;
                    needup = false;
                }
            }
        }
    }


    /// <summary>
    /// 窗口移动动画
    /// </summary>
    /// <param name="targetPos"></param>
    /// <returns></returns>
    private IEnumerator MoveToPosAnimation(Vector3 targetPos)
    {
        // modifier rises by 4 per real second, so the move takes about 0.25 s; Lerp clamps its
        // factor, so the last step lands on the target.
        float modifier = 0f;
        Vector3 initialPos = this.windowTransform.position;

        while (modifier < 1f)
        {
            modifier += 4f * Time.unscaledDeltaTime;
            this.windowTransform.position = Vector3.Lerp(initialPos, targetPos, modifier);

            yield return null;
        }
    }


    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="data"></param>
    public void OnPointerClick(PointerEventData data)
    {
        // Clicks are ignored while a drag is flagged as running; otherwise the window is shown or
        // brought to the front.
        if (!this.isWindowBeingDragged)
        {
            this.WindowShow();
        }
    }

    /// <summary>
    /// 拖动开始
    /// </summary>
    /// <param name="data"></param>
    public void OnBeginDrag(PointerEventData data)
    {
        this.isWindowBeingDragged = true;
        // Stores the gap between the window position and the pointer, so the window keeps its grab
        // point instead of jumping to the cursor.
        this.offset = new Vector2(this.windowTransform.position.x, this.windowTransform.position.y) - data.position;
    }

    /// <summary>
    /// 拖动进行时
    /// </summary>
    /// <param name="data"></param>
    public void OnDrag(PointerEventData data)
    {
        this.windowTransform.position = data.position + this.offset;
    }

    /// <summary>
    /// 拖动结束
    /// </summary>
    /// <param name="data"></param>
    public void OnEndDrag(PointerEventData data)
    {
        //移动范围限制在屏幕内
        int width = Screen.width;
        // Clamps the window's position, its pivot, to the screen rectangle in pixels, then glides
        // it there.
        int height = Screen.height;
        Vector3 newPos = this.windowTransform.position;

        if (newPos.x < 0)
        {
            newPos.x = 0;
        }
        else if (newPos.x > width)
        {
            newPos.x = width;
        }

        if (newPos.y < 0)
        {
            newPos.y = 0;
        }
        else if (newPos.y > height)
        {
            newPos.y = height;
        }

        // Any earlier glide is stopped first so that two animations do not both move the window.
        if (this.moveToPosCoroutine != null)
        {
            base.StopCoroutine(this.moveToPosCoroutine);
        }

        this.moveToPosCoroutine = this.MoveToPosAnimation(newPos);
        base.StartCoroutine(this.moveToPosCoroutine);

        this.isWindowBeingDragged = false;
    }
}
}
