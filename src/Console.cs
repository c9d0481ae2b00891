/*
 * Captures Unity log messages into a capped list and draws them in an on-screen IMGUI overlay with
 * per-type filters. OnEnable registers HandleLog as the log callback, HandleLog appends and trims
 * entries, and OnGUI lists them newest first. Update toggles the Show Console bar with a
 * five-finger tap or the backquote key, and that bar's button toggles the list and filter buttons.
 * The textures and skin are static and built on first use, so all instances share them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Console : MonoBehaviour 
{	
    #region Fields
    /// <summary>
    /// When set, the console stays enabled only in development builds.
    /// </summary>
    public bool debugModeOnly = true;
    public bool verboseLogs = true;

    public bool showLogs = true;
    public bool showWarnings = true;
    public bool showErrors = true;

    /// <summary>
    /// Upper bound on stored entries; the oldest are dropped first.
    /// </summary>
    public int maxLogs = 100;
    /// <summary>
    /// Opacity of the log panel's background, adjusted by the slider in OnGUI.
    /// </summary>
    public float alpha = 0.5f;

    /// <summary>
    /// Stays null until HandleLog creates it on the first captured message.
    /// </summary>
    public List<Console.Log> logs;

    public bool showConsoleButton = false;
    public bool showConsole = false;

    Vector2 scroll;

    static Texture2D _flatTexture;
    static Texture2D _flatTextureNormal;

    static GUISkin _skin;

    float lastTime;
    #endregion Fields

    #region Properties
    /// <summary>
    /// Apply pushes the pixel set in memory into the texture, which serves as a flat button
    /// background.
    /// </summary>
    static Texture2D flatTexture
    {
        get
        {
            if (_flatTexture == null)
            {
                // create a white texture if we haven't loaded one already
                _flatTexture = new Texture2D(1, 1);
                _flatTexture.SetPixel(0, 0, Color.white);
                _flatTexture.Apply();
            }
            
            return _flatTexture;
        }
    }


    static Texture2D flatTextureNormal
    {
        get
        {
            if (_flatTextureNormal == null)
            {
                // create a light grey texture if we haven't loaded one already
                _flatTextureNormal = new Texture2D(1, 1);
                _flatTextureNormal.SetPixel(0, 0, new Color(0.9f, 0.9f, 0.9f, 1.0f));
                _flatTextureNormal.Apply();
            }
            
            return _flatTextureNormal;
        }
    }

    static GUISkin skin
    {
        get
        {
            if (_skin == null)
            {
                // Copies the skin that is active at first access and edits only the copy. The
                // 40-unit slider and scrollbar sizes match the 40-high buttons drawn in OnGUI.
                _skin = (GUISkin)Instantiate(GUI.skin);

                _skin.button.active.background = flatTexture;
                _skin.button.active.textColor = Color.black;

                _skin.button.hover.background = flatTexture;
                _skin.button.hover.textColor = Color.black;

                _skin.button.focused.background = flatTextureNormal;
                _skin.button.focused.textColor = Color.black;

                _skin.button.normal.background = flatTextureNormal;
                _skin.button.normal.textColor = Color.black;


                _skin.horizontalSlider.fixedHeight = 40.0f;
                _skin.horizontalSliderThumb.fixedHeight = 40.0f;
                _skin.horizontalSliderThumb.fixedWidth = 40.0f;
                _skin.horizontalSliderThumb.active.background = flatTextureNormal;
                _skin.horizontalSliderThumb.active.textColor = Color.black;
                _skin.horizontalSliderThumb.hover.background = flatTextureNormal;
                _skin.horizontalSliderThumb.hover.textColor = Color.black;
                _skin.horizontalSliderThumb.focused.background = flatTextureNormal;
                _skin.horizontalSliderThumb.focused.textColor = Color.black;
                _skin.horizontalSliderThumb.normal.background = flatTextureNormal;
            
                _skin.verticalScrollbar.fixedWidth = 40.0f;
                _skin.verticalScrollbarThumb.fixedWidth = 40.0f;
                _skin.verticalScrollbarDownButton.fixedWidth = 40.0f;
                _skin.verticalScrollbarUpButton.fixedWidth = 40.0f;
            }

            return _skin;
        }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// With debugModeOnly set in a release build, the component turns itself off and registers
    /// nothing.
    /// </summary>
    void OnEnable()
    {
        if (this.debugModeOnly)
        {
            this.enabled = Debug.isDebugBuild;
        }

        if (this.enabled)
        {
            // Logs are captured only while enabled; OnDisable unregisters the callback.
            Application.RegisterLogCallback(HandleLog);
        }
    }

    void OnDisable()
    {
        // Passing null unregisters the log callback.
        Application.RegisterLogCallback(null);
    }

    /// <summary>
    /// Messages containing the profiler frame notice are dropped, ignoring case. After each add,
    /// entries are removed from the front so at most maxLogs remain: with maxLogs 100 and 101
    /// entries, only the oldest goes.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!this.enabled) return;

        if (this.logs == null)
        {
            this.logs = new List<Log>();
        }

        if (logString.ToLower().Contains("skipping profile frame."))
        {
            return;
        }

        this.logs.Add(new Log(logString, stackTrace, type));

        if (this.logs.Count > this.maxLogs)
        {
            this.logs.RemoveRange(0, this.logs.Count - this.maxLogs);
        }
    }

    /// <summary>
    /// Drawing needs both the component enabled and the button bar toggled on. Each filter button's
    /// tint shows its state, with grey meaning off.
    /// </summary>
    void OnGUI()
    {
        if (!this.enabled) return;

        if (!this.showConsoleButton) return;
   
        GUI.skin = skin;

        GUILayout.BeginHorizontal(string.Empty, GUILayout.Width(Screen.width));

        if (GUILayout.Button("Show Console", GUILayout.ExpandWidth(true), GUILayout.Height(40.0f)))
        {
            this.showConsole = !this.showConsole;
        }

        if (this.showConsole)
        {
            GUI.backgroundColor = this.showLogs ? Color.white : Color.grey;
            if (GUILayout.Button("L", GUILayout.Width(40.0f), GUILayout.Height(40.0f)))
            {
                this.showLogs = !this.showLogs;
            }

            GUI.backgroundColor = this.showWarnings ? Color.yellow : Color.grey;
            if (GUILayout.Button("W", GUILayout.Width(40.0f), GUILayout.Height(40.0f)))
            {
                this.showWarnings = !this.showWarnings;
            }

            GUI.backgroundColor = this.showErrors ? Color.red : Color.grey;
            if (GUILayout.Button("E", GUILayout.Width(40.0f), GUILayout.Height(40.0f)))
            {
                this.showErrors = !this.showErrors;
            }

            GUI.backgroundColor = this.verboseLogs ? Color.white : Color.grey;
            if (GUILayout.Button("Trc", GUILayout.Width(40.0f), GUILayout.Height(40.0f)))
            {
                this.verboseLogs = !this.verboseLogs;
            }

            GUI.backgroundColor = Color.white;
            if (GUILayout.Button("Clear", GUILayout.Width(60.0f), GUILayout.Height(40.0f)))
            {
                if (this.logs != null) this.logs.Clear();
            }
        }

        GUILayout.EndHorizontal();

        if (this.logs != null && this.logs.Count > 0 && this.showConsole)
        {
            this.alpha = GUILayout.HorizontalSlider(this.alpha, 0.0f, 1.0f);

            GUI.backgroundColor = new Color(0.0f, 0.0f, 0.0f, this.alpha);

            GUILayout.BeginVertical("button");
            this.scroll = GUILayout.BeginScrollView(this.scroll);
            // Runs backwards so the newest entries are shown first. Errors and exceptions share
            // the red filter, warnings and asserts the yellow one, and everything else the log
            // filter.
            for (int i = this.logs.Count - 1; i >= 0; i--)
            {
                if (this.logs[i].type == LogType.Error || this.logs[i].type == LogType.Exception)
                {
                    if (!this.showErrors) continue;
                    GUI.color = Color.red;
                }
                else if (this.logs[i].type == LogType.Warning || this.logs[i].type == LogType.Assert)
                {
                    if (!this.showWarnings) continue;
                    GUI.color = Color.yellow;
                }
                else
                {
                    if (!this.showLogs) continue;
                    GUI.color = Color.white;
                }

                if (this.verboseLogs)
                {
                    GUILayout.Label(string.Format("<b>{0}</b> : {1}\n<i>{2}</i>", this.logs[i].type.ToString().ToUpper(), this.logs[i].logString, this.logs[i].stackTrace));
                }
                else
                {
                    GUILayout.Label(string.Format("<b>{0}</b> : {1}", this.logs[i].type.ToString().ToUpper(), this.logs[i].logString));
                }

                GUILayout.Space(0.0f);
            }       
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }
    }


    /// <summary>
    /// True only when exactly count fingers are down and at least one began this frame, so holding
    /// five fingers toggles once, not every frame. Four fingers held plus a fifth landing returns
    /// true.
    /// </summary>
    bool AnyTouchesDown(int count)
    {
        if (Input.touchCount != count) return false;
    
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }

        return false;
    }

    void CloseConsole()
    {
        this.showConsoleButton = false;
    }

    void OpenConsole()
    {
        this.showConsoleButton = true;
    }

    /// <summary>
    /// Toggles only the Show Console bar; the list itself is toggled by that bar's button.
    /// </summary>
    void Update()
    {
        if (this.AnyTouchesDown(5) || Input.GetKeyDown(KeyCode.BackQuote))
        {
            this.showConsoleButton = !this.showConsoleButton;
        }
    
    }
    #endregion Methods

    /// <summary>
    /// One captured message with its stack trace and type, as received by HandleLog.
    /// </summary>
    public class Log
    {
        public string logString;
        public string stackTrace;
        public LogType type;

        public Log(string logString, string stackTrace, LogType type)
        {
            this.logString = logString;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }
}
