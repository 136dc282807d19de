/*
 * Persistent singleton that picks a week's weather from the static database, rolls its chance and
 * spawns the matching effect prefab. It exposes the chosen physics factors and pauses or resumes
 * the effect's audio on Pause events.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

/**
 * WEATHER MANAGER
 * 
 * World: 3D world
 * Player: 3D player
 * 
 */

public class WeatherManager : MonoBehaviour
{
    public enum EType
    {
        Rain,
        Snow
    }

    [System.Serializable]
    public class Mapping
    {
        public EType type;
        public GameObject prefab;
    }

    public List<Mapping> mappings = new List<Mapping>();

    /// <summary>
    /// Row type filled by the SimpleSQL query, so the property names must match the Weather table's
    /// columns.
    /// </summary>
    public class Weather
    {
        [PrimaryKey] public EType type { get; private set; }

        public int weekMin { get; private set; }
        public int weekMax { get; private set; }

        public float chance { get; private set; }

        public float ballBounceFactor { get; private set; }
        public float frictionFactor { get; private set; }
        public float slideVelocityFactor { get; private set; }
    }

    private Weather currentData = null;

    public static WeatherManager instance = null;

    private AudioSource sound = null;

    public static bool ForceWeatherOn = false;

    /// <summary>
    /// Each factor is 1.0 when there is no instance or no active weather, so multiplying by it
    /// leaves physics unchanged.
    /// </summary>
    public static float BallBounceFactor
    {
        get { return instance != null && instance.currentData != null ? instance.currentData.ballBounceFactor : 1.0f; }
    }

    public static float FrictionFactor
    {
        get { return instance != null && instance.currentData != null ? instance.currentData.frictionFactor : 1.0f; }
    }

    public static float SlideLenghtFactor
    {
        get { return instance != null && instance.currentData != null ? instance.currentData.slideVelocityFactor : 1.0f; }
    }

    private void Awake()
    {
        if(instance != null)
        {
            // Keeps the first instance and destroys any later copy immediately.
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Pause.OnPause += OnPause;
        }
    }

    public static void Setup(int weekNum)
    {
        if(instance == null)
        {
            Debug.LogError("No weather instance!");
            return;
        }

        // Forced mode takes the first row by id. Otherwise the week bounds are inclusive, so week
        // 5 matches a row with weekMin 3 and weekMax 5.
        string sql = ForceWeatherOn ?
            "SELECT * FROM Weather ORDER BY id LIMIT 1" :
            string.Format("SELECT * FROM Weather WHERE {0} >= weekMin AND {0} <= weekMax", weekNum);

        List<Weather> result = DatabaseManager.Instance.m_staticDatabase.Query<Weather>(sql);

        if(result == null || result.Count == 0)
        {
            instance.currentData = null;
            return;
        }

        // One matching row is picked at random before its chance is rolled, so rows that overlap a
        // week are equally likely to be tried.
        Weather data = result.RandomElement();

        Mapping mapping = instance.mappings.Find(m => m.type == data.type);

        if(mapping == null)
        {
            Debug.LogError("Failed to find weather mapping!");
            instance.currentData = null;
            return;
        }

        // Random.Range with floats includes both ends, so a chance of 0.3 gives weather about 30%
        // of the time, and a chance of 1 always does.
        if(ForceWeatherOn || Random.Range(0.0f, 1.0f) <= data.chance)
        {
            instance.currentData = data;

            GameObject spawned = Instantiate(mapping.prefab) as GameObject;

            if(spawned != null)
            {
                // Only the first AudioSource under the spawned prefab is tracked for pausing.
                instance.sound = spawned.GetComponentInChildren<AudioSource>();
            }
        }
        else
        {
            instance.currentData = null;
        }
    }

    private void OnPause(bool pause)
    {
        if(sound == null)
        {
            return;
        }

        if(pause)
        {
            sound.Pause();
        }
        else
        {
            sound.Play();
        }
    }
}
