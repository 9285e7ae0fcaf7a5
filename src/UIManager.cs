/*
 * Drives the title menu, the in-game HUD and the camera intro of the game scene, and hands game
 * events to GM, DataManager and AudioManager. Start looks up every child under _root and binds the
 * button callbacks. UIStart then builds the menu, and the StarT coroutine slides the menu panels
 * out, lowers the camera and starts a stage. UIOver slides the HUD back and rebuilds the menu.
 * Buttons and sliding panels are addressed by their position in GetComponentsInChildren arrays
 * under Canvas, so the hierarchy order fixes every index used here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class UIManager : MonoBehaviour
{
    /// <summary>
    /// Index 0 is used when height/width is above 1.8 and index 1 when it is below 1.7. CameraFixed
    /// copies the chosen entry into the camera and into _cameraY.
    /// </summary>
    private readonly int[]          CAMERA_FOV         = new int[]   { 72,                   48 };

    /// <summary>
    /// Both arrays are indexed like _moveArray. UIStart sends slots 0–14, 16 and 20 to _moveTarget
    /// and StarT sends them to _moveDefault. Slots 15 and 17–19 go the other way. CameraFixed
    /// overwrites slots 0, 1 and 20, plus _moveTarget[19], because readonly fixes only the array
    /// reference.
    /// </summary>
    private readonly float[]        DEFAULT_CAMERA_Y  = new float[] { 23.8f,                29.3f },
                                    _moveDefault      = new float[] { -975, 1280, 590, -650, -650, -650, -650,  650,  650,  650,  650,  650,  650,  650, 650, 700, -590, -750, -620, 1010, 1280 },
                                    _moveTarget       = new float[] { -800, -400, 440, -400, -400, -400, -400,  400,  400,  400,  400,  400,  400,  400,  400, 400, -440, -400, -420,  660,  -600 };

    /// <summary>
    /// The row is the screen layout, as in CAMERA_FOV. The three columns are copied into _moveArray
    /// slots 0, 1 and 20 in that order.
    /// </summary>
    private readonly float[][]      _moveDefaultOffset = new      float[][] { new float[] { -1185, 1195,   1195                }, new float[] {  -735, 745,  745 } };
    private readonly float[][]      _moveTargetOffset  = new      float[][] { new float[] { -1009, -600, -800                }, new float[] {  -560, -300, -500 } };
    /// <summary>
    /// Filled in Start with one open position per skin panel (3) and per bullet panel (7), spaced
    /// 140 units apart above the toggle button.
    /// </summary>
    private readonly float[]        _skinMoveTarget    = new      float[3];
    private readonly float[]        _bulletMoveTarget  = new      float[7];

    /// <summary>
    /// Indexed by the type passed to ExtraText, so valid types are 0 to 2.
    /// </summary>
    private readonly string[]       _extraText         = new      string[] { "Perfect", "Excellent", "Well Done" };

    /// <summary>
    /// These strings are passed to StartCoroutine and StopCoroutine by name, so they must match the
    /// StarT, Over and Extra method names exactly, including case.
    /// </summary>
    private const string            START              = "StarT",
                                    OVER               = "Over",
                                    EXTRA              = "Extra";

    /// <summary>
    /// _hide is a world position used to park the _select marker. The two catapult positions are
    /// the local positions for the tall and wide layouts.
    /// </summary>
    private readonly Vector3        _hide              = new Vector3 ( -500, 0 ),
                                    _catapultP0        = new Vector3 ( 0, 2.73f,  -14.10f ),
                                    _catapultP1        = new Vector3 ( 0, 2.94f,  -14.04f );

    private const float             CAMERA_TARGET_Y    = 3.3f;

    /// <summary>
    /// The camera descent in StarT takes this many one-step frames, plus one final snap.
    /// </summary>
    private const int               CAMERA_MOVE_FPS    = 90;

    /// <summary>
    /// Outer index picks Light0 or Light1, inner index is the skin type 0–2.
    /// </summary>
    private readonly Color[][]      _lightColorArray   = new Color[][]   { new Color[] { new Color ( 0.847f, 1,     1 ),     new Color ( 0.906f,  0.859f, 0.859f ),  new Color ( 0.965f,  0.984f, 0.812f ) },
                                                                     new Color[] { new Color(0,     0.616f, 1 ),     new Color ( 0.263f,  0.267f, 0.294f ),  new Color(0.016f,   0.537f, 0.584f ) } };

    private readonly Color[]        _tableColor       = new Color[]   { new Color ( 0.035f, 0.082f, 0.247f ),       new Color ( 0.133f,  0.101f, 0.105f ),  new Color( 0,       0.541f, 0.455f  ) };

    /// <summary>
    /// Replaced in Start by everything Resources.LoadAll finds under Materials. SelectSkin indexes
    /// it by skin type, so at least three materials must load.
    /// </summary>
    private Material[]              _tableMaterialArray = new Material[3];

    /// <summary>
    /// Indexed [part][skin]: part 0, 1 and 2 are the Catapult0, Catapult1 and Magazine sheets, and
    /// the skin type picks a sprite inside each sheet.
    /// </summary>
    private readonly Sprite[][]     _catapultSpriteArray = new Sprite[3][];

    private readonly Light[]        _lightArray        = new Light [2];

    private readonly GameObject[]   _reflectionArray   = new GameObject [3];

    private readonly MeshRenderer[] _tableMeshRendererArray = new MeshRenderer [3];

    private readonly SpriteRenderer[] _catapultImageArray = new SpriteRenderer [3];


    /// <summary>
    /// Row 0 holds the skin button images (buttons 3–5) and row 1 the bullet button images (buttons
    /// 7–13).
    /// </summary>
    private readonly Image[][]      _imageArray        = new Image[][] { new Image[3],      new Image [7] };

    private Transform               _transform, _cameraT, _stageClearText, _fail, _select, _catapultP;

    private Text                    _fpsCount, _potCount, _scoreCount, _stageCount, _bulletCount, _bestScoreCount, _extra;

    /// <summary>
    /// A two-list pool of score popups. List0 holds idle ones and list1 the ones in flight, and
    /// ScoreAdd and UIScoreCollection move items between them.
    /// </summary>
    private List<UIScore>           _uiScoreList0      = new List<UIScore> (),     _uiScoreList1 = new List<UIScore>();

    private Vector3                 _tempP, _tempS,     _defaultCameraPosition;

    private ButtonEnhanced[]        _buttonArray;

    private UIMove[]                _moveArray;

    /// <summary>
    /// Reused by GA and cleared before every Add, so the one key never collides.
    /// </summary>
    private Dictionary< string,string> _dic             = new Dictionary< string, string >( 1 );

    private Image                   _image6, _image14, _soundOff;

    private SpriteRenderer          _bgSprite, _planeSprite;

    private UIBulletAdd             _bulletAdd;

    /// <summary>
    /// True while the skin or bullet panel is open. Opening one closes the other first, so at most
    /// one is true after either toggle.
    /// </summary>
    private bool                    _button6State,      _button14State;

    /// <summary>
    /// 26.8 is kept when the aspect ratio falls between 1.7 and 1.8 inclusive, or when a side is
    /// 2240. _cameraSpeed is filled by CameraFixed.
    /// </summary>
    private float                   _cameraY           = 26.8f,     _cameraSpeed;  

    private static UIManager        _instance;
    /// <summary>
    /// Shared loop counters used by several methods and by the Over and Extra coroutines.
    /// </summary>
    int                             i,    j;

    /// <summary>
    /// Must be assigned before Start runs, because CameraFixed and Start resolve every child
    /// through it.
    /// </summary>
    public  Transform               _root               { get; set; }

    /// <summary>
    /// Set to the table colour of the current skin in SelectSkin.
    /// </summary>
    public  Color                   _cubeColor          { get; set; }

    /// <summary>
    /// Captured in Start from _moveArray[18] before any panel starts moving, so it is the position
    /// authored in the scene.
    /// </summary>
    public  Vector3                 _bulletUIPosition   { get; set; }



    /// <summary>
    /// The Escape key sets the FPS readout text to white.
    /// </summary>
    void Update ()
    {
        if ( Input.GetKeyUp ( KeyCode.Escape ) )    _fpsCount.color = Color.white;
    }



    /// <summary>
    /// Order matters. CameraFixed must run first because _defaultCameraPosition reads _cameraY, and
    /// UIStart uses the _moveDefault/_moveTarget values it adjusts. ButtonBind must run before the
    /// loops that read _buttonArray.
    /// </summary>
    void Start ()
    {
        CameraFixed    ();

        _transform                                      = GetComponent<Transform>               (    );
        _cameraT                                        = _root.Find                            ( "Main Camera"     );
        // The camera returns to this position on every UIStart; StarT then lowers it from here.
        _defaultCameraPosition                          = new Vector3 ( 0, _cameraY, -15 );
        ButtonBind          ();
        
        // Example: if button 3 sits at y = 100, the skin panels open to 240, 380 and 520.
        for ( i = 0; i < _skinMoveTarget.Length; i++    )   _skinMoveTarget[i] = _buttonArray[3].transform.localPosition.y + ( i + 1 ) * 140;

        for ( i = 0; i < _bulletMoveTarget.Length; i++  )   _bulletMoveTarget[i] = _buttonArray[14].transform.localPosition.y + ( i + 1 ) * 140;

        // Skin images come from buttons 3, 4 and 5, and bullet images from buttons 7 to 13. This
        // matches the SelectSkin/SelectBullet bindings in ButtonBind.
        for ( i = 0; i < _imageArray[0].Length; i++     )   _imageArray[0][i] = _buttonArray[ i + 3  ].GetComponent <Image> ();
        for ( i = 0; i < _imageArray[1].Length; i++     )   _imageArray[1][i] = _buttonArray[ i + 7 ].GetComponent <Image> ();

        _image6                                             = _buttonArray[6] .GetComponent <Image>     ();
        _image14                                            = _buttonArray[14].GetComponent <Image>     ();

        _fpsCount                                           = _root.Find ( "Canvas/FPSCount"            ).GetComponent <Text> ();
        _scoreCount                                         = _root.Find ( "Canvas/ScoreCount"          ).GetComponent <Text> ();
        _potCount                                           = _root.Find ( "Canvas/Bullet/PotCount"     ).GetComponent <Text> ();
        _stageClearText                                     = _root.Find ( "Canvas/Clear"               );
        _extra                                              = _root.Find ( "Canvas/Extra"               ).GetComponent <Text> ();
        _fail                                               = _root.Find ( "Canvas/Fail"                );

        _lightArray[0]                                      = _root.Find ( "Light0"                     ).GetComponent <Light> ();
        _lightArray[1]                                      = _root.Find ( "Light1"                     ).GetComponent <Light> ();

        for ( i = 0; i < _reflectionArray.Length; i++   )   _reflectionArray[i] = _root .Find            ( "Reflection" + i        ).gameObject;

        // This overwrites the three-slot array created at the field, so its length is whatever the
        // folder holds.
        _tableMaterialArray                                 = Resources.LoadAll<Material>               ( "Materials"       );

        for ( i = 0; i < _tableMeshRendererArray.Length; i++ ) _tableMeshRendererArray[i] = _root .Find  ( "Table"      + i        ).GetComponent <MeshRenderer>   ();

        _catapultSpriteArray[0]                             = Resources.LoadAll<Sprite>                 ( "Catapult0"       );
        _catapultSpriteArray[1]                             = Resources.LoadAll<Sprite>                 ( "Catapult1"       );
        _catapultSpriteArray[2]                             = Resources.LoadAll<Sprite>                 ( "Magazine"       );

        _catapultImageArray[0]                              = _root.Find ( "Catapult0"                  ).GetComponent <SpriteRenderer> ();
        _catapultImageArray[1]                              = _root.Find ( "Catapult0/Catapult1"        ).GetComponent <SpriteRenderer> ();
        _catapultImageArray[2]                              = _root.Find ( "Catapult0/Magazine"         ).GetComponent <SpriteRenderer> ();

        _soundOff                                           = _root.Find ("Canvas/Button2/Sound"        ).GetComponent <Image> ();
        // The UIMove slots used everywhere (0–20) depend on the child order under Canvas.
        _moveArray                                          = _root.Find ( "Canvas"                     ).GetComponentsInChildren<UIMove> ();
        _bulletUIPosition                                   = _moveArray[18].transform.localPosition;
        _bgSprite                                           = _root.Find ( "BG"                         ).GetComponent <SpriteRenderer> ();
        _planeSprite                                        = _root.Find ( "PlaneMain"                  ).GetComponent <SpriteRenderer> ();
        _select                                             = _root.Find ( "Canvas/Select"              );
        _stageCount                                         = _root.Find ( "Canvas/Stage/StageCount"    ).GetComponent <Text>       ();
        _bulletCount                                        = _root.Find ( "Canvas/Bullet/BulletCount"  ).GetComponent <Text>       ();
        _bestScoreCount                                     = _root.Find ( "Canvas/Button1/BestScoreCount").GetComponent <Text>     ();
             
        // Fills the idle pool with every UIScore under Canvas/Text. ScoreAdd draws from the end of
        // this list.
        _root.Find ( "Canvas/Text"                          ).GetComponentsInChildren <UIScore>  ( _uiScoreList0 );

        _bulletAdd                                          = _root.Find ( "Canvas/BulletAdd"           ).GetComponent <UIBulletAdd>    ();

        UIStart ();
    }



    /// <summary>
    /// Rebuilds the title menu from saved data. It runs both at startup and after UIOver. It stops
    /// every running coroutine, restarts only the FPS counter and puts the camera back at its
    /// default height.
    /// </summary>
    public void UIStart ( )
    {
        _bestScoreCount.text = DataManager.Instance._bestScore.ToString ();

        // Buttons from index 18 up are the guide and popup buttons. They start hidden and are
        // re-enabled below only when needed.
        for ( i = 18; i < _buttonArray.Length; i++ )             _buttonArray[i].gameObject.SetActive       ( false );

        // While the guide flag is 0, button 17 gets no callback and grey text, and button 18 is
        // shown instead. Button 20 sets the flag to 1, so the next UIStart binds button 17.
        if ( DataManager.Instance._guide == 0)
        {
            _buttonArray[18].gameObject.SetActive                         ( true );
            _buttonArray[17]._method                                      = null;
            _buttonArray[17].transform.Find( "Text" ).GetComponent<Text>  ().color = Color.gray;
        }
        else
        {
            // Button 17 restarts StarT by name and increments GM's score counter before GA. StarT
            // later overwrites that counter from _inf[1].
            _buttonArray[17]._method                                      = () => { StopCoroutine ( START ); GM.Instance._scoreCount++; GA (); StartCoroutine ( START );};
            _buttonArray[17].transform.Find( "Text" ).GetComponent<Text> ().color = Color.white;
        }

        AudioManager.Instance.Title ();

        GM.Instance._player._isReloading = true;                //  确保在弹药用尽之后直接重开不充弹
        // This also ends any running StarT, Over or Extra coroutine, which is why FPS is started
        // again right after.
        StopAllCoroutines();
        GM.Instance.CancelInvoke( GM.CREAT );
        StartCoroutine( FPS () );                               //  计算显示帧率
        // Hides the result texts at once, since their shrink animation may have been stopped
        // mid-way.
        _stageClearText.localScale = _fail.localScale = Vector3.zero;
        _buttonArray[0].gameObject.SetActive( true );
        _cameraT.position = _defaultCameraPosition;

        _moveArray   [ 0]. MoveStart ( false, _moveTarget   [ 0] ); //  BestScore       左文 > 左侧
        _moveArray   [ 1]. MoveStart ( false, _moveTarget   [ 1] ); //  BestScore       中文 > 左侧
        _moveArray   [20]. MoveStart ( false, _moveTarget   [20] ); //  左白幕 > 左侧
        _moveArray   [16]. MoveStart ( true,  _moveTarget   [16] );

        // Re-applies the saved skin and bullet. Both calls reparent _select, so it is moved to
        // _hide afterwards.
        SelectSkin                   ( DataManager.Instance._skinType    );
        SelectBullet                 ( DataManager.Instance._bulletType  );

        for ( i = 2; i < 15; i ++ )                              _moveArray [  i ].  MoveStart ( true, _moveTarget [  i ] );
        _select.position = _hide;
    
        // Sound switch 0 means muted: the Sound overlay image is shown white and the volume is 0.
        // Any other value shows no overlay and full volume.
        if ( DataManager.Instance._soundSwitch == 0)
        {
            _soundOff.color = Color.white;
            AudioListener.volume = 0;
        }
        else
        {
            _soundOff.color = Color.clear;
            AudioListener.volume = 1f;
        }
    }



    /// <summary>
    /// Slides the HUD panels 15, 17, 18 and 19 back to their default positions, then rebuilds the
    /// menu through UIStart.
    /// </summary>
    public void UIOver ()
    {
        _moveArray   [15].  MoveStart ( true, _moveDefault  [15] );         // 暂停  不动
        _moveArray   [17].  MoveStart ( true, _moveDefault  [17] );         // 开始游戏  开
        _moveArray   [18].  MoveStart ( true, _moveDefault  [18] );         // 下一步  不动
        _moveArray   [19].  MoveStart ( false,_moveDefault  [19] );         // 菜单界面  左

        // Scales are zeroed before UIStart stops the Over and Extra coroutines, so no half-scaled
        // text stays on screen.
        _extra.transform.localScale = 
                      _stageClearText.localScale = 
                                      _fail.localScale = Vector3.zero;
        UIStart ();
    }



    /// <summary>
    /// Takes the last idle popup, sends it toward the score counter with addScore, and moves it to
    /// the in-flight list. The idle list must not be empty, or the index -1 throws.
    /// </summary>
    public void ScoreAdd ( int  addScore ) ///  子弹打中的那一刻开始，计分显示
    {
        _uiScoreList0    [ _uiScoreList0.Count - 1]. Move               ( _scoreCount.transform.localPosition, addScore );
        _uiScoreList1.   Add                       ( _uiScoreList0    [ _uiScoreList0.Count - 1 ] );
        _uiScoreList0.   Remove                    ( _uiScoreList0    [ _uiScoreList0.Count - 1 ] );
    }



    /// <summary>
    /// Puts a popup back in the idle pool and refreshes the score text from GM. Because the text is
    /// set here rather than in ScoreAdd, it changes when a popup is collected.
    /// </summary>
    public void UIScoreCollection ( UIScore    uiScore )
    {
        _scoreCount.text        = GM.Instance._scoreCount.ToString ();

        _uiScoreList0            . Add ( uiScore );
        _uiScoreList1            . Remove ( uiScore );
    }



    public void StageUpdate ()                              //  更新关卡显示
    {
        // _stageIndex is zero-based, so index 0 is shown as 1.
        _stageCount.text       = ( GM.Instance._stageIndex + 1 ) . ToString ();
    }



    /// <summary>
    /// Only forwards the count to the UIBulletAdd animation and does not change GM._bulletCount.
    /// </summary>
    public void BulletAdd       ( int           count )
    {
        _bulletAdd.     Move    ( count );
    }



    public void BulletUpdate    ()                          //  更新发射子弹的数量
    {
        _bulletCount.   text    = GM.Instance._bulletCount . ToString ();
    }



    public void PotUpdate       ( int           count )
    {
        _potCount.      text    = count . ToString ();
    }



    void ButtonBind ()
    {
        // Buttons are addressed by their order under Canvas; button 17 is bound separately in
        // UIStart.
        _buttonArray                = _root.Find ( "Canvas" ).GetComponentsInChildren<ButtonEnhanced> ();

        // Button 0 closes whichever of the skin or bullet panels is open.
        _buttonArray[ 0].           _method = () => {if ( _button6State ) Button6 (); if ( _button14State ) Button14 (); };
        // DataClear runs before the start sequence, so StarT reads the cleared _inf values for
        // ammo, score and stage.
        _buttonArray[ 1].           _method = () => { StopCoroutine ( START ); DataManager.Instance.DataClear (); GA (); StartCoroutine ( START ); };
        _buttonArray[ 2].           _method = Button2;   
        _buttonArray[ 3].           _method = () => { SelectSkin ( 0 ); }; 
        _buttonArray[ 4].           _method = () => { SelectSkin ( 1 ); };
        _buttonArray[ 5].           _method = () => { SelectSkin ( 2 ); };
        _buttonArray[ 6].           _method = Button6;  
        _buttonArray[ 7].           _method = () => { SelectBullet ( 0 ); };
        _buttonArray[ 8].           _method = () => { SelectBullet ( 1 ); };
        _buttonArray[ 9].           _method = () => { SelectBullet ( 2 ); };
        _buttonArray[10].           _method = () => { SelectBullet ( 3 ); };
        _buttonArray[11].           _method = () => { SelectBullet ( 4 ); };
        _buttonArray[12].           _method = () => { SelectBullet ( 5 ); }; 
        _buttonArray[13].           _method = () => { Debug. LogWarning ( "Not ready yet" ); };
        _buttonArray[14].           _method = Button14;   
        // GM.Instance is read once here, so the delegate is bound to the GM instance that exists
        // when Start runs.
        _buttonArray[15].           _method = GM.Instance.Over;      
        _buttonArray[16].           _method = () => { Debug. LogWarning ( "Not ready yet" ); };  
        // Buttons 18 and 19 form a two-step popup: 18 hides itself and shows 19, and 19 hides
        // itself.
        _buttonArray[18].           _method = () => { 
                                                      _buttonArray[19].gameObject.SetActive ( true );
                                                      _buttonArray[18].gameObject.SetActive ( false );
                                                    };
        _buttonArray[19].           _method = () => {
                                                        _buttonArray[19].gameObject.SetActive ( false );
                                                    };
        _buttonArray[20].           _method = () => {
                                                        // Sets the in-memory guide flag and saves it to
                                                        // PlayerPrefs in one step, so the next UIStart
                                                        // enables button 17.
                                                        PlayerPrefs.SetInt ( DataManager.GUIDE, DataManager.Instance._guide = 1 );
                                                        _buttonArray[20].gameObject.SetActive ( false );
                                                    };
    }



    /// <summary>
    /// Sends Umeng event "0", then event "1" carrying the current bullet type, and plays the title
    /// audio.
    /// </summary>
    private void                GA ()
    {
        Umeng.Analytics.Event           ( "0"               );
        _dic.                   Clear   (                   );
        _dic.                   Add     (                   "bulletType", DataManager.Instance._bulletType.ToString()   );
        Umeng. Analytics.       Event   ( "1", _dic         );
        AudioManager.Instance.  Title   (                   );
    }


    /// <summary>
    /// The start sequence. It slides the menu out, lowers the camera frame by frame, brings the HUD
    /// in, loads ammo, score and stage from DataManager._inf and creates the stage. It is started
    /// and stopped only by the name START.
    /// </summary>
    IEnumerator StarT ()
    {
        _buttonArray              [0].  gameObject.SetActive ( false );    
        _moveArray                [ 0]. MoveStart            ( false,   _moveDefault [ 0]);
        _moveArray                [ 1]. MoveStart            ( false,   _moveDefault [ 1]);
        _moveArray                [20]. MoveStart            ( false,   _moveDefault [20]);        //  左白幕 > 左侧
        _moveArray                [16]. MoveStart            ( true,    _moveDefault [16]);        //  下白幕 > 下侧

        for ( int i = 2; i < 15; i ++    )  //  子弹界面
                                    _moveArray    [  i ].  MoveStart ( true, _moveDefault [ i ] );       

        AudioManager.Instance.StarT ();

        // The start height is read from Camera.main while the steps are written to _cameraT, so
        // both must be the same camera. Example on a wide screen: from y 29.3 with speed 26/90 ≈
        // 0.289, the loop runs about 89 frames and then snaps to 3.3.
        _tempP                    = Camera.main.transform.position;
        // The loop stops once another full step would go past the target height, and the line
        // after it snaps exactly to CAMERA_TARGET_Y. If the camera already starts below the target,
        // the loop body never runs; a _cameraSpeed of 0 would never end it.
        while ( CAMERA_TARGET_Y + _cameraSpeed < _tempP.y )
        {
            _tempP.y             -= _cameraSpeed;
            _cameraT.position     = _tempP;
            yield                 return null;
        }
        _tempP.y                  = CAMERA_TARGET_Y;
        _cameraT.position         = _tempP;

        _moveArray                [15]. MoveStart            ( true,    _moveTarget [15]);
        _moveArray                [17]. MoveStart            ( true,    _moveTarget [17]);
        _moveArray                [18]. MoveStart            ( true,    _moveTarget [18]);
        _moveArray                [19]. MoveStart            ( false,   _moveTarget [19]);

        // _inf slots 0, 1 and 2 are ammo, score and stage. Ammo and score are written into GM and
        // the HUD text in one expression.
        _bulletCount.   text = (GM.Instance._bulletCount = DataManager.Instance._inf [0])   .   ToString ();
        _scoreCount.    text = (GM.Instance._scoreCount  = DataManager.Instance._inf [1])   .   ToString ();

        if ( DataManager.Instance._guide == 0) _buttonArray[20].gameObject.SetActive( true );

        // The loop above ran through the panel slots that the skin and bullet panels use, so any
        // panel left open is toggled shut here to keep the state flags in step.
        if ( _button6State )     Button6 ();
        if ( _button14State )    Button14();

        GM.Instance .           StageCreat ( DataManager.Instance._inf[2] );
        // Stops StarT by name as its last step.
        StopCoroutine           ( START );
    }



    /// <summary>
    /// Toggles the sound switch between 0 and 1, saving it through DataManager and setting the
    /// volume and the overlay the same way UIStart reads them.
    /// </summary>
    private void                Button2 () 
    {
        if ( DataManager.Instance._soundSwitch == 0)
        {
            _soundOff.color             = Color.clear;
            DataManager.Instance.           SoundSwitchChange ( 1 );
            AudioListener.volume        = 1f;
        }
        else
        {
            _soundOff.color             = Color.white;
            DataManager.Instance.           SoundSwitchChange ( 0 );
            AudioListener.volume        = 0;
        }
    }



    /// <summary>
    /// Applies a skin 0–2 to everything that depends on it. It sets the button highlight, moves the
    /// _select marker, saves the skin and swaps the background, plane, light colours, reflection
    /// object, table colours and material, and catapult sprites. Every per-skin array here has
    /// three entries.
    /// </summary>
    private void                SelectSkin ( int       skinType )
    {
        _image6.            sprite = _imageArray [ 0][ skinType ].  sprite;
        for ( int   i = 0;  i < _imageArray [ 0 ].  Length; i++ )   _imageArray [ 0][ i ].     color = Color.gray;
                        _imageArray [ 0][ skinType ].color = Color.white;

        // Panel slots 3–5 match skin types 0–2. The marker is parented to the panel, so it moves
        // with the panel.
        _select.SetParent( _moveArray [ skinType + 3 ].transform );
        _select.localPosition = Vector3. zero;

        DataManager.Instance.SkinTypeChange( skinType );

        _bgSprite.          sprite      = DataManager.      Instance._bgArray [ skinType ];
        _planeSprite.       sprite      = DataManager.      Instance._planeArray [ skinType ];
        _lightArray [ 0]  . color        = _lightColorArray  [ 0 ] [ skinType ];
        _lightArray [ 1]  . color        = _lightColorArray  [ 1 ] [ skinType ];

        for ( i = 0; i < _reflectionArray.Length; i++ )     _reflectionArray [ i ].SetActive ( false );
                       _reflectionArray  [ skinType ].      SetActive ( true );

        // Table renderers 0 and 2 share the colour and expose it through _cubeColor. Renderer 1
        // gets a whole material instead.
        _cubeColor                       = _tableMeshRendererArray[0].material.color = _tableMeshRendererArray[2].material.color = _tableColor [skinType];

        _tableMeshRendererArray [ 1 ].   material = _tableMaterialArray [ skinType ];

        // For each catapult part i, picks that part's sprite for this skin from its sheet.
        for ( i = 0; i < _catapultImageArray.Length; i ++ ) _catapultImageArray[ i ].sprite = _catapultSpriteArray[ i ][ skinType ]; 
    }



    /// <summary>
    /// Bullet types 0–6 map to image row 1 and panel slots 7–13. Buttons 7–12 pass types 0–5.
    /// </summary>
    private void                SelectBullet ( int       bulletType  )
    {
        _image14.           sprite = _imageArray[ 1][ bulletType ].sprite;
        for ( int   i = 0;  i < _imageArray [ 1 ].Length; i++ ) _imageArray [ 1][ i ].     color = Color.gray;
                        _imageArray [ 1][ bulletType ].      color = Color.white;

        _select.SetParent( _moveArray [ bulletType + 7 ].transform );
        _select.localPosition = Vector3. zero;

        DataManager. Instance. BulletTypeChange ( bulletType );
    }



    /// <summary>
    /// Toggles the skin panel. Opening it first closes the bullet panel and then fans slots 3–5 out
    /// to _skinMoveTarget. Closing it parks the marker and folds the panels back to the toggle
    /// button's height.
    /// </summary>
    void Button6 ()
    {
        if ( _button14State )  Button14 ();

        if ( _button6State  ) {  _select.SetParent ( _transform ); _select.position = _hide; for ( j = 3; j < 6; j ++ ) _moveArray[ j ].MoveStart ( false, _buttonArray[ 6 ].transform.localPosition.y );}
        else  { SelectSkin ( DataManager.Instance._skinType ); for ( j = 3; j < 6; j ++ ) _moveArray [ j ].   MoveStart ( false, _skinMoveTarget [ j - 3 ] ); }
        _button6State = !_button6State;
    }



    /// <summary>
    /// Mirror of Button6 for the bullet panel, using slots 7–13 and _bulletMoveTarget.
    /// </summary>
    void Button14 ()
    {
        if ( _button6State )  Button6 ();

        if ( _button14State) { _select.position = _hide; _select.SetParent(_transform); for (j = 7; j < 14; j ++) _moveArray[j].MoveStart(false, _buttonArray[14].transform.localPosition.y); }
        else    { SelectBullet ( DataManager.Instance._bulletType ); for ( j = 7; j < 14; j ++ ) _moveArray[j].MoveStart(false, _bulletMoveTarget[j - 7]); }
        _button14State = !_button14State;
    }



    /// <summary>
    /// Both outcomes play the same Over animation, once on the Clear text and once on the Fail
    /// text.
    /// </summary>
    public void GG ( bool    isClear )   ////  根据胜负判断的控制中心
    {
        if ( isClear ) StartCoroutine ( OVER, _stageClearText );
        else StartCoroutine ( OVER, _fail );
    }



    public void ExtraText   ( int        type )
    {
        _extra.text = _extraText [ type ];
        StartCoroutine ( EXTRA, _extra.transform );
    }



    /// <summary>
    /// Grows the text from 0 to full size in 20 frames, holds it for GM's one-second wait and
    /// shrinks it back in 20 frames. Example: after 20 steps of 0.05 the scale reaches 1.
    /// </summary>
    IEnumerator Over        ( Transform  text )
    {
        text.localScale     = _tempS = Vector3 . zero;
        for ( i = 0; i < 20; i ++ ) { _tempS.x = _tempS.y += 0.05f; text.localScale = _tempS; yield return null; }
                               yield return GM.Instance . _waitFor1S;
        for ( i = 0; i < 20; i ++ ) { _tempS.x = _tempS.y -= 0.05f; text.localScale = _tempS; yield return null; }
    }



    /// <summary>
    /// Same pop animation as Over, but it uses j and _tempP, so it can run alongside an Over
    /// started by name.
    /// </summary>
    IEnumerator Extra       ( Transform  text )
    {
        text.localScale     = _tempP = Vector3 . zero;
        for ( j = 0; j < 20; j ++ ) { _tempP.x = _tempP.y += 0.05f; text.localScale = _tempP; yield return null; }
        yield               return GM.Instance . _waitFor1S;
        for ( j = 0; j < 20; j ++ ) { _tempP.x = _tempP.y -= 0.05f; text.localScale = _tempP; yield return null; }
    }



    /// <summary>
    /// Runs until StopAllCoroutines ends it. It updates every second frame with the rate of the
    /// frame just sampled, for example 0.0167 s giving about 60.
    /// </summary>
    IEnumerator FPS         ()
    {
        while ( true )
        {
            _fpsCount.      text = ( 1 / Time. deltaTime ). ToString ();
            yield           return null;
            yield           return null;
        }
    }



    /// <summary>
    /// Picks the camera and panel layout from the aspect ratio, which must happen before Start
    /// derives the default camera position. The multiply by 1f keeps the division in floating
    /// point.
    /// </summary>
    void CameraFixed        ()
    {
        _catapultP = _root.Find ( "Catapult0" );

        // A screen with either side exactly 2240 keeps the initial field of view, camera height
        // and panel offsets, and skips the catapult reposition, but still gets its _cameraSpeed.
        if ( Screen.height == 2240 || Screen.width == 2240 ) { }

        else if  ( 1.8f < Screen.height * 1f / Screen.width )
        {
            // Tall screens. Example: 1080×2340 gives 2.17, above 1.8, so the wider field of view,
            // the lower camera and row 0 offsets are used.
            Camera.main.fieldOfView     = CAMERA_FOV        [ 0 ];
            _cameraY                    = DEFAULT_CAMERA_Y  [ 0 ];
            _moveDefault [ 0    ]       = _moveDefaultOffset[ 0 ][ 0 ];
            _moveDefault [ 1    ]       = _moveDefaultOffset[ 0 ][ 1 ];
            _moveDefault [ 20   ]       = _moveDefaultOffset[ 0 ][ 2 ];
            _moveTarget  [ 0    ]       = _moveTargetOffset [ 0 ][ 0 ];
            _moveTarget  [ 1    ]       = _moveTargetOffset [ 0 ][ 1 ];
            _moveTarget  [ 20   ]       = _moveTargetOffset [ 0 ][ 2 ];
            _catapultP.localPosition    = _catapultP0;
        }
        else if  ( 1.7f > Screen.height * 1f / Screen.width )
        {
            // Wide screens, including any landscape size, whose ratio is below 1. Example:
            // 1536×2048 gives 1.33. A 1080×1920 screen gives 1.78 and falls through both branches.
            Camera.main.fieldOfView     = CAMERA_FOV        [ 1 ];
            _cameraY                    = DEFAULT_CAMERA_Y  [ 1 ];
            _moveDefault [ 0    ]       = _moveDefaultOffset[ 1 ][ 0 ];
            _moveDefault [ 1    ]       = _moveDefaultOffset[ 1 ][ 1 ];
            _moveDefault [ 20   ]       = _moveDefaultOffset[ 1 ][ 2 ];
            _moveTarget  [ 0    ]       = _moveTargetOffset [ 1 ][ 0 ];
            _moveTarget  [ 1    ]       = _moveTargetOffset [ 1 ][ 1 ];
            _moveTarget  [ 20   ]       = _moveTargetOffset [ 1 ][ 2 ];
            // Only this layout also changes HUD slot 19's shown position.
            _moveTarget  [ 19   ]       = 410;
            _catapultP.localPosition    = _catapultP1;
        }

        // Frames the camera descent takes: the gap from the start height to CAMERA_TARGET_Y split
        // over CAMERA_MOVE_FPS steps. With the tall layout, (23.8 - 3.3) / 90 ≈ 0.228 per frame.
        // A 2240 screen keeps the initial _cameraY of 26.8, giving (26.8 - 3.3) / 90 ≈ 0.261.
        _cameraSpeed            =       ( _cameraY - CAMERA_TARGET_Y ) / CAMERA_MOVE_FPS;
    }



    /// <summary>
    /// Lazily returns the cached UIManager through GetInstance.
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            return  GetInstance             ();
        }
    }



    static UIManager GetInstance ()
    {
        // When nothing is cached, a new GameObject named UIManager is created with this component,
        // and that component is cached and returned.
        if ( null ==  _instance )
        {
            _instance                       = new GameObject( "UIManager" ).AddComponent < UIManager > () ;
        }
        return _instance;
    }
}
