/*
 * Measures the average frames per second over fixed intervals while drawFPS is set, and draws the
 * result through the debug text overlay that is registered on enable.
 */
using System;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float  updateInterval = 0.5F;
    public bool   drawFPS = false;
    public string FPS;

    private float  accum = 0f;
    private int    frames = 0;
    private float  timeleft;


    /// <summary>
    /// Start sets this, and OnDestroy clears it only when this object still owns it.
    /// </summary>
    private static HUDFPS mInstance = null;
    public static HUDFPS Instance
    {
        get
        {
            return mInstance;
        }
    }

    // Use this for initialization
    void Start()
    {
        mInstance = this;
		
        timeleft = updateInterval;
    }

    void OnDestroy()
    {
        if (mInstance == this)
            mInstance = null;
    }

    void OnEnable()
    {
        DebugText.AddEntry(gameObject, OnDebugText);
    }

    void OnDisable()
    {
        DebugText.RemoveEntry(gameObject);
    }

    void OnDebugText()
    {
        if (drawFPS)
        {
            UI.DrawLabel("fps: " + FPS);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While drawing is off the counters stop, so FPS keeps its last string.
        if (drawFPS == false)
            return;

        timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous rate scaled by timeScale; e.g. 30 frames of 1/60 s at
        // scale 1 sum to 1800, which gives 60.00 FPS after 0.5 s.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0f)
        {
            float  fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            FPS = format;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
