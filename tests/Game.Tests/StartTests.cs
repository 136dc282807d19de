/*
 * Checks the start-up path and the shared services that the menu scene keeps. It covers
 * Host.Program.Start booting the menu scene, LanguageLoader and LanguageManager choosing and
 * switching languages, SoundManager playing, fading and keeping its settings, LoadingScene moving
 * to the game scene, and the Threader, Delayer and TimeHandler timing helpers. Each test starts
 * from TestGame.Reset and moves time only by running frames with Engine. WithUICulture swaps the
 * UI culture for one action and restores it in finally, so a failing action cannot leave the
 * culture changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start: the menu scene's persistent services, localization, sound, scene loading and the timing helpers.
    public class StartTests
    {
        private static void WithUICulture(string culture, Action action)
        {
            CultureInfo saved = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void HostBootsTheMenuSceneWithItsServicesAndEnglishForAnUnsupportedSystemLanguage()
        {
            TestGame.Reset();
            List<string> logs = new List<string>();
            WithUICulture("fi-FI", () =>
            {
                // The log handler is added before Start inside the culture block, so start-up
                // messages are caught.
                Application.logMessageReceived += (message, stack, type) => logs.Add(message);
                Host.Program.Start(Application.persistentDataPath);
                Engine.Run(2);
            });

            Assert.Contains("Scene " + Scenes.MenuSceneName + " started", logs);
            LanguageLoader loader = UnityEngine.Object.FindObjectOfType<LanguageLoader>();
            // The Finnish system language is recorded, but English is what gets loaded.
            Assert.Equal("fi", loader.m_userSystemLanguage);
            Assert.Equal("en", loader.m_currentlyLoadedLanguage);
            Assert.Equal("Next", LanguageManager.Instance.GetTextValue("Career.Overview.Next"));
            Assert.True(SoundManager.HasInstance);

            // The main menu is shown; going back with no previous menu falls back to it.
            Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu != null && !MenuHandler.Instance.IsChangingMenu, 60);
            Assert.IsType<MainMenu>(MenuHandler.Instance.CurrentMenu);
            Assert.Contains("Menu shown: MainMenu", logs);
            // First play: the tutorial's first step runs behind the main menu.
            Assert.True(Engine.RunUntil(() => TutorialGameManager.Instance.SequenceOverseer.ActiveSequence is LearnTakeControl, 600));
            MenuHandler.Instance.GotoPreviousMenu();
            Assert.True(Engine.RunUntil(() => !MenuHandler.Instance.IsChangingMenu, 60));
            Assert.IsType<MainMenu>(MenuHandler.Instance.CurrentMenu);
        }

        [Fact]
        public void LocalizationFollowsTheSystemLanguageChangesLanguageAndUpdatesLabels()
        {
            TestGame.Reset();
            // Builds a data folder under persistentDataPath: the real English file is copied and a
            // one-entry Swedish file is written. dataPath is then pointed at this folder so the
            // loader reads from it.
            string resources = Path.Combine(Application.persistentDataPath, "data", "Resources", "Localization");
            Directory.CreateDirectory(resources);
            File.Copy(Path.Combine(Application.dataPath, "Resources", "Localization", "Language.en.resx"), Path.Combine(resources, "Language.en.resx"));
            File.WriteAllText(Path.Combine(resources, "Language.sv.resx"), "<root><data name=\"Career.Overview.Next\"><value>Nästa</value></data></root>");
            Application.dataPath = Path.Combine(Application.persistentDataPath, "data");

            // Only the loader's creation runs under sv-SE. The language it picks stays after the
            // culture is restored.
            WithUICulture("sv-SE", () => new GameObject("LanguageLoader").AddComponent<LanguageLoader>());
            LanguageManager languageManager = LanguageManager.Instance;
            Assert.Equal("sv", languageManager.language);
            GameObject nextButton = new GameObject("Next");
            // Unity runs Awake on AddComponent when the object is active, so the object is
            // deactivated first. That way the label's start-up runs only after the key is set,
            // when the object is activated again.
            nextButton.SetActive(false);
            nextButton.AddComponent<LocalizedUILabel>().m_localizedKey = "Career.Overview.Next";
            nextButton.SetActive(true);
            UILabel next = nextButton.GetComponent<UILabel>();
            Assert.Equal("Nästa", next.text);

            int changes = 0;
            languageManager.OnChangeLanguage += manager => changes++;
            // One ChangeLanguage call fires OnChangeLanguage once and relabels the label that
            // already exists.
            languageManager.ChangeLanguage("en");
            Assert.Equal(1, changes);
            Assert.Equal("Next", next.text);
            Assert.Equal("en", UnityEngine.Object.FindObjectOfType<LanguageLoader>().m_currentlyLoadedLanguage);
            Assert.Equal("Attendance: 12000", string.Format(languageManager.GetTextValue("Ingame.AttendanceFormat"), 12000));
            Assert.Equal("games", languageManager.GetGamesValue(3));

            // An unknown key (a label's key left unset) logs an error and gives null, which the label shows as empty.
            List<LogType> logs = new List<LogType>();
            // Only log types are kept, so the assert checks that exactly one message was logged
            // and that it was an Error.
            Application.logMessageReceived += (message, stack, type) => logs.Add(type);
            Assert.Null(languageManager.GetTextValue("No.Such.Key"));
            Assert.Equal(new[] { LogType.Error }, logs);
            LocalizedUILabel unset = new GameObject("Unset").AddComponent<LocalizedUILabel>();
            // A label with no key shows empty text rather than null.
            Assert.Equal(string.Empty, unset.GetComponent<UILabel>().text);
        }

        [Fact]
        public void SoundManagerPlaysFadesAndStopsByTypeAndKeepsItsSettings()
        {
            TestGame.Reset();
            SoundManager soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
            PlayableSoundObject effect = new GameObject("Kick").AddComponent<PlayableSoundObject>();
            // Kick is 22050 samples at 44100 Hz, which is half a second. Music is 441000 samples,
            // which is ten seconds.
            effect.m_audioClip = AudioClip.Create("Kick", 22050, 1, 44100, false);
            PlayableSoundObject music = new GameObject("Music").AddComponent<PlayableSoundObject>();
            music.m_audioClip = AudioClip.Create("Music", 441000, 1, 44100, false);
            music.m_soundType = ESoundType.Music;
            music.m_loop = true;
            music.m_fadeIn = true;
            // One step lets the new components start before anything is played.
            Engine.Step();

            effect.PlaySound();
            music.PlaySound();
            AudioSource musicSource = music.GetComponentInChildren<AudioSource>();
            // With fade-in on, the music starts at volume 0.
            Assert.Equal(0f, musicSource.volume);
            Engine.Run(60);
            Assert.False(soundManager.IsPlaying(effect));
            Assert.True(soundManager.IsPlaying(music));
            // After 60 frames the short kick has ended while the music is still fading in, partway
            // between 0.4 and 0.6.
            Assert.InRange(musicSource.volume, 0.4f, 0.6f);

            soundManager.StopAllSoundsOfType(ESoundType.Music);
            // Stopping by type takes effect after a step.
            Engine.Step();
            Assert.False(soundManager.IsPlaying(music));

            // With music toggled off, PlaySound on a music object does not start it.
            soundManager.ToggleMusic(false);
            music.PlaySound();
            Assert.False(soundManager.IsPlaying(music));
            soundManager.SetMasterVolume(0.5f);

            // After Engine.Reset, a new SoundManager still reports muted music, unmuted effects
            // and the 0.5 master volume, so these settings outlive the old instance.
            Engine.Reset();
            SoundManager restarted = new GameObject("SoundManager").AddComponent<SoundManager>();
            Assert.True(restarted.IsMusicMuted);
            Assert.False(restarted.IsSoundEffectsMuted);
            Assert.Equal(0.5f, restarted.MasterVolume);
        }

        [Fact]
        public void LoadLevelKeepsThePersistentObjectsBuildsTheNextSceneAndLoadsWhenOnLoadIsDone()
        {
            TestGame.Reset();
            Host.Program.Start(Application.persistentDataPath);
            Engine.Step();
            GameObject menuObject = new GameObject("Menu object");
            Action load = null;
            float shownAt = -1f;

            // The callback receives the function that finishes the load. The scene does not change
            // until that function is called.
            LoadingScene.LoadLevel(Scenes.GameSceneName, "Loading", 0.5f, waitFunc =>
            {
                shownAt = Time.realtimeSinceStartup;
                load = waitFunc;
            });
            UIPanel screen = UnityEngine.Object.FindObjectOfType<LoadingScene>().GetComponent<UIPanel>();
            Assert.True(Engine.RunUntil(() => load != null, 120));
            Assert.Equal(1f, screen.alpha);
            Assert.InRange(shownAt, 0.5f + 0.25f, 1f);
            Engine.Run(10);
            // After ten more frames the menu scene is still loaded, because the load waits for
            // load() to be called.
            Assert.Equal(Scenes.MenuSceneName, Application.loadedLevelName);

            load();
            Engine.Step();
            Assert.Equal(Scenes.GameSceneName, Application.loadedLevelName);
            // Unity's overloaded == reports a destroyed object as null, so the menu object did not
            // survive the scene change.
            Assert.True(menuObject == null);
            Assert.NotNull(Camera.main);
            Assert.True(SoundManager.HasInstance);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LanguageLoader>());
            // The loading screen persists into the game scene, still showing the text passed to
            // LoadLevel.
            Assert.Equal("Loading", UnityEngine.Object.FindObjectOfType<LoadingScene>().m_label.text);
            Engine.Run(30);
            // Thirty frames after the load, the loading screen has faded out.
            Assert.Equal(0f, screen.alpha);
        }

        [Fact]
        public void QueuedDelayedAndTimeScaledActionsRunWhenDue()
        {
            TestGame.Reset();
            List<string> runs = new List<string>();
            // ForceInitialize sets up the main-thread queue before a background thread uses it.
            Threader.ForceInitialize();
            Engine.Step();
            // The action is queued from a pool thread and waited on, so it is still in the queue
            // until a main-thread frame runs it.
            Task.Run(() => Threader.QueueOnMainThread(() => runs.Add("queued " + Time.frameCount))).Wait();
            Delayer.Delay(3, () => runs.Add("frames " + Time.frameCount));
            TimeHandler.SetTimeScale(2f);
            Assert.Equal(2f, Time.timeScale);
            Delayer.Delay(0.5f, () => runs.Add("seconds " + Time.frameCount));

            Engine.Run(20);
            // Each action records the frame it ran in. The queued action runs first, the
            // three-frame delay fires three frames after frame 1, when it was set, and the timed
            // delay comes last.
            Assert.Equal(new[] { "queued 2", "frames 4", "seconds 16" }, runs);

            // While paused a change waits; the forced one that ends the pause applies it.
            Time.timeScale = 0f;
            // Passing false means the change is not forced, so while timeScale is 0 the value is
            // only stored.
            TimeHandler.SetTimeScale(3f, false);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(3f, TimeHandler.TimeScale);
            // The call is forced with 1f, yet the applied scale is the stored 3: ending the pause
            // applies the pending value.
            TimeHandler.SetTimeScale(1f, true);
            Assert.Equal(3f, Time.timeScale);
            // Returns the scale to 1 before the test ends.
            TimeHandler.SetTimeScale(1f);
        }
    }
}
