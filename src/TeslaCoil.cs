/*
 * Runs a coil cycle. After chargeTime it waits until the bike's COM is within maxDistance, then
 * draws a jagged particle arc from the coil to the bike for shotTime seconds and sets
 * Moto2.engineOn to nextMotoState. nextMotoState is flipped when the shot ends. State 0 is
 * charging, 1 is firing and 3 is resting. Before play, and when a replay starts or the recorder is
 * stopping, the cycle, light, audio and particles are reset. With once set, the coil fires a
 * single shot per reset; otherwise it rests for shotTime and charges again.
 */
using UnityEngine;

[System.Serializable]
public  class TeslaCoil : MonoBehaviour
{
    [System.NonSerialized]
    public static bool nextMotoState;
    public  int zigs;
    public  float speed;
    public  float scale;
    public  float chargeTime;
    public  float maxDistance;
    public  float shotTime;
    public  Light endLight;
    public  bool once;
    public  AudioClip zapSound;
    private Transform moto;
    private AudioSource myAudio;
    private Transform myTransform;
    /// <summary>
    /// Reciprocal of zigs, used to step the arc points from the coil toward the bike.
    /// </summary>
    private float invZigs;
    private Perlin noise;
    /// <summary>
    /// A fixed set of zigs particles, emitted once in Start and rewritten every frame.
    /// </summary>
    private Particle[] particles;
    private ParticleEmitter myEmiter;
    private float offsetTime;
    private int state;
    private float timex;
    private float timey;
    private float timez;
    private bool wasDone;
    private bool hasStarted;
    private bool replayStarted;

    /// <summary>
    /// Defaults are 100 arc points, unit noise speed, 1.5 units of displacement and one shot per
    /// reset.
    /// </summary>
    public  TeslaCoil()
    {
        zigs = 100;
        speed = 1f;
        scale = 1.5f;
        once = true;
    }

    public  virtual void Start()
    {
        myTransform = transform;
        myAudio = (audio);
        myEmiter = (particleEmitter);
        invZigs = 1f / zigs;
        // Automatic emission is off; the single Emit call creates the particles the arc reuses.
        myEmiter.emit = false;
        myEmiter.Emit(zigs);
        particles = myEmiter.particles;
        noise = new Perlin();
        state = 0;
        offsetTime = Time.time;
        // Because of this reset, the first zap sets engineOn to false if it differs.
        nextMotoState = false;
    }

    public  virtual void Update()
    {
        // Before play, every frame holds the coil at its initial state, keeps the hum playing and
        // parks the particles.
        if (!GUISettingss.isPlayStarted)
        {
            state = 0;
            wasDone = false;
            nextMotoState = false;
            replayStarted = false;
            offsetTime = Time.time;
            endLight.enabled = true;
            if (!myAudio.isPlaying)
            {
                myAudio.Play();
            }
            ZeroParticles();
        }
        else
        {
            // The bike is looked up by path until found, and the frame that finds it does nothing
            // else.
            if (moto == null)
            {
                GameObject gObj = GameObject.Find("Moto(Clone)/COM");
                if (gObj != null)
                {
                    moto = gObj.transform;
                }
                gObj = null;
            }
            else
            {
                if (GUISettingss.isOnReplay)
                {
                    // The first replay frame, or any frame while the recorder is stopping,
                    // restarts the cycle from charging.
                    if (Recorder.Instance.IsStopping || !replayStarted)
                    {
                        replayStarted = true;
                        state = 0;
                        wasDone = false;
                        nextMotoState = false;
                        offsetTime = Time.time;
                        endLight.enabled = true;
                        if (!myAudio.isPlaying)
                        {
                            myAudio.Play();
                        }
                        ZeroParticles();
                        return;
                    }
                }
                if (state == 0)
                {
                    // Charging ends once more than chargeTime seconds have passed; offsetTime is
                    // then reused to time the shot.
                    if (!(Time.time - offsetTime <= chargeTime))
                    {
                        state = 1;
                        offsetTime = Time.time;
                    }
                }
                else
                {
                    if (state == 1 && !wasDone)
                    {
                        // hasStarted keeps a begun shot going even if the bike moves out of range.
                        if (hasStarted || (!(Vector3.Distance(myTransform.position, moto.position) > maxDistance)))
                        {
                            hasStarted = true;
                            // The engine state is applied and the zap played only when they
                            // differ; resetting offsetTime here makes shotTime count from the zap.
                            if (nextMotoState != Moto2.engineOn)
                            {
                                Moto2.engineOn = nextMotoState;
                                offsetTime = Time.time;
                                myAudio.PlayOneShot(zapSound, GUISettingss.volumeFX);
                            }
                            // Three different multipliers give the x, y and z noise separate time
                            // tracks, so the three offsets don't move together.
                            timex = Time.time * speed * 10.136515f;
                            timey = Time.time * speed * 11.21688f;
                            timez = Time.time * speed * 12.5564f;
                            Vector3 mergedPos = Vector3.zero;
                            Vector3 zigOffset = Vector3.zero;
                            int index = 0;
                            while (index < particles.Length)
                            {
                                // Point index sits index/zigs of the way from coil to bike: with
                                // 100 zigs, point 50 is at the midpoint and point 99 stops just
                                // short of the bike.
                                mergedPos = Vector3.Lerp(transform.position, moto.position, (invZigs * index));
                                zigOffset = new Vector3(noise.Noise(timex + mergedPos.x, timex + mergedPos.y, timex + mergedPos.z), noise.Noise(timey + mergedPos.x, timey + mergedPos.y, timey + mergedPos.z), noise.Noise(timez + mergedPos.x, timez + mergedPos.y, timez + mergedPos.z));
                                // The offset grows with distance along the arc, so the coil end
                                // stays put and points near the bike swing by up to scale times
                                // the noise.
                                mergedPos += zigOffset * scale * (index * invZigs);
                                particles[index].position = mergedPos;
                                particles[index].color = Color.white;
                                particles[index].energy = 1;
                                index++;
                            }
                            myEmiter.particles = particles;
                            if (myEmiter.particleCount >= 2 && endLight)
                            {
                                ((endLight).transform).position = particles[(particles.Length - 1)].position;
                            }
                            // Once shotTime has passed, the arc is cleared, the end light and hum
                            // stop, and nextMotoState flips for the next zap.
                            if (!(Time.time - offsetTime <= shotTime))
                            {
                                state = 3;
                                offsetTime = Time.time;
                                hasStarted = false;
                                if (once)
                                    wasDone = true;
                                ZeroParticles();
                                nextMotoState = !nextMotoState;
                                endLight.enabled = false;
                                myAudio.Stop();
                            }
                        }
                    }
                    else
                    {
                        // Only repeating coils leave state 3, after another shotTime seconds.
                        if (state == 3 && !once && !(Time.time - offsetTime <= shotTime))
                        {
                            state = 0;
                            offsetTime = Time.time;
                            endLight.enabled = true;
                            myAudio.Play();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the arc by moving every particle to the coil with zero energy, and returns the end
    /// light to its local origin.
    /// </summary>
    public  virtual void ZeroParticles()
    {
        if (myEmiter.particleCount >= 2 && endLight)
        {
            ((endLight).transform).localPosition = Vector3.zero;
        }
        int index = 0;
        while (index < particles.Length)
        {
            particles[index].position = myTransform.position;
            particles[index].color = Color.white;
            particles[index].energy = 0;
            index++;
        }
        myEmiter.particles = particles;
    }
}
