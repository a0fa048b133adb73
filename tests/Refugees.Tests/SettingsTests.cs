/*
 * Drives the main menu, its settings window and the in-game pause menu through the host's clicks
 * and key presses, then checks what they leave in SETTINGS, the config file, the localization and
 * the music. Tests that change settings restore them and delete the config file in finally,
 * because both persist into later tests. The last two tests call ConfigIO and LText directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Refugees.Config;
using Refugees.Game;
using Refugees.Host;
using Refugees.Sound;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>Settings, localization, credits, music and the pause menu, driven from the main menu.</summary>
    [FromMainMenu]
    public class SettingsTests
    {
        /// <summary>
        /// Returns the main menu scene. It resets the game and loads MainMenu only when no such
        /// scene is found, and waits five seconds of engine time in either case.
        /// </summary>
        static MainMenuScene MainMenu()
        {
            GameFixture.Boot();
            if (Object.FindObjectOfType<MainMenuScene>() == null) { RefugeesGame.Reset(); EngineHost.LoadScene("MainMenu"); }
            EngineHost.Wait(5f);   // the logos and the fade-in of the main menu
            return Object.FindObjectOfType<MainMenuScene>();
        }

        /// <summary>
        /// Gives the position of a language ID in the list the localization utility fills, or -1 if
        /// absent; the click below names the dropdown item by this index.
        /// </summary>
        static int LanguageIndex(string id)
        {
            var ids = new List<string>();
            LocalizationDataUtil.GetLocalizationsIDs(ids);
            return ids.IndexOf(id);
        }

        [Fact]
        public void SettingsWindowChangesLanguageAndApplyWritesConfig()
        {
            MainMenuScene menu = MainMenu();
            string config = PATHES.GetConfigPath();
            try
            {
                // The label is checked in English first, so its Russian text after Apply shows the
                // menu was relabelled.
                Assert.Equal("Settings", menu.settingsBtn.text.text);
                Program.Play("@click MainMenu/Settings");
                Program.Play("@click SettingsMenu/Language");
                Program.Play("@click Item " + LanguageIndex("ru") + ": Русский");
                Program.Play("@click SettingsMenu/Apply");

                Assert.Equal("ru", LocalizationManager.GetCurrent().id);
                Assert.Equal("Настройки", menu.settingsBtn.text.text);
                LocalizationDataUtil.GetLocalizationPath("en", out string english);
                LocalizationDataUtil.LoadFile(english, out LocalizationData en);
                // Every key of the English file must also exist in the Russian data now loaded.
                Assert.Empty(en.elements.Keys.Except(LocalizationManager.GetCurrent().elements.Keys));

                // Reading the written config and applying it over language "en" must give "ru"
                // again, which shows the file itself holds the choice.
                ConfigMap read = null;
                Assert.Equal(ConfigIO.MESSAGE.SUCCESS, ConfigIO.Read(config, ref read));
                SETTINGS.language = "en";
                CONFIG_LOADER.SetConfig(read);
                Assert.Equal("ru", SETTINGS.language);
                Program.Play("@click SettingsMenu/Back");
            }
            finally
            {
                SETTINGS.language = "en";
                SETTINGS.Apply();
                File.Delete(config);
            }
        }

        [Fact]
        public void VolumesSetByThePointer_ApplyWritesThem_BackWithoutApplyRestoresThem()
        {
            MainMenu();
            string config = PATHES.GetConfigPath();
            try
            {
                Program.Play("@click MainMenu/Settings");
                // The pair after the name is a pointer position on the slider, and the asserts
                // below expect its x to become the volume: x 0.25 yields 0.25.
                Program.Play("@click SettingsMenu/SoundVolume 0.25,0.5");
                Program.Play("@click SettingsMenu/MusicVolume 0.75,0.5");
                Program.Play("@click SettingsMenu/Apply");
                Program.Play("@click SettingsMenu/Back");

                ConfigMap read = null;
                float sound = 0f, music = 0f;
                Assert.Equal(ConfigIO.MESSAGE.SUCCESS, ConfigIO.Read(config, ref read));
                Assert.True(read.GetFloat("SETTINGS_soundVolume", ref sound) && read.GetFloat("SETTINGS_musicVolume", ref music));
                // Compared to three decimal places, since a volume taken from a pointer position
                // need not be exact.
                Assert.Equal(0.25f, sound, 3);
                Assert.Equal(0.75f, music, 3);

                Program.Play("@click MainMenu/Settings");
                // A volume set without Apply is heard at once, and Back drops it, returning to the
                // applied 0.75.
                Program.Play("@click SettingsMenu/MusicVolume 0.1,0.5");
                Assert.Equal(0.1f, MusicController.GetVolume(), 3);
                Program.Play("@click SettingsMenu/Back");
                Assert.Equal(0.75f, MusicController.GetVolume(), 3);
            }
            finally
            {
                SETTINGS.soundVolume = SETTINGS.musicVolume = 1f;
                SETTINGS.Apply();
                File.Delete(config);
            }
        }

        [Fact]
        public void CreditsRollAndEndOnAKey()
        {
            MainMenu();
            Program.Play("@click MainMenu/Credits");
            EngineHost.Wait(2f);
            Assert.NotNull(Object.FindObjectOfType<Credits>());

            // Space ends the credits, and an empty ActionsHighway afterwards shows nothing was
            // left queued.
            EngineHost.PressKey(KeyCode.Space);
            EngineHost.Wait(1.5f);
            Assert.Null(Object.FindObjectOfType<Credits>());
            Assert.True(ActionsHighway.IsEmpty());
        }

        [Fact]
        public void PlayMusicActionSwitchesTheClip()
        {
            MainMenu();
            Assert.Equal(MUSIC.MAIN_MENU_THEME, MusicController.GetCurrent());

            // The battle theme is pushed as an action on the highway and must be current within a
            // second.
            ActionsHighway.PushAction(new PlayMusicAction(MUSIC.BATTLE_THEME, true, 0.5f));
            EngineHost.Wait(1f);
            Assert.Equal(MUSIC.BATTLE_THEME, MusicController.GetCurrent());
            AudioSource[] sources = GameObject.Find("_music_controller_").GetComponents<AudioSource>();
            Assert.Contains(sources, s => s.isPlaying && s.clip != null && s.clip.name == "refugees_battle");
            // Among the controller's audio sources only the battle clip may remain; the main menu
            // clip must be gone.
            Assert.DoesNotContain(sources, s => s.clip != null && s.clip.name == "refugees_main");

            // The main menu theme is restored and given time to take over before the next test.
            MUSIC.PlayMainMenu();
            EngineHost.Wait(1.5f);
        }

        [Fact]
        public void PauseMenuMainMenuButtonWithConfirmReturnsToMainMenu()
        {
            MainMenu();
            Program.Play("@click MainMenu/NewGame");
            Program.Play("@click MainMenu/NewGame");   // the confirm, if a save exists
            EngineHost.Wait(4f);
            var choice = Object.FindObjectOfType<UICharacterSelection>();   // the start trigger's choice of pawns
            // The pawn choice window only appears when the start trigger opens it; selecting five
            // pawns and pressing Continue takes the game past it.
            if (choice != null)
            {
                for (int i = 0; i < 5; i++) choice.selection.SelectPawn(i);
                choice.continueButton.onClick.Invoke();
            }
            EngineHost.Wait(2f);
            Assert.True(ActionsHighway.IsEmpty());
            Assert.NotNull(Object.FindObjectOfType<PlayerHUD>());

            Program.Play("@click HUD(Clone)/MenuButton");
            Program.Play("@click UIPauseMenu(Clone)/Settings");
            Assert.True(PlayerHUD.instance.settingsMenu.gameObject.activeSelf);
            Program.Play("@click UISettingsWindow(Clone)/Back");
            Assert.True(PlayerHUD.instance.pauseMenu.gameObject.activeSelf);
            // The first MainMenu click leaves the HUD standing, as the next assert checks; the
            // second one returns to the main menu and clears the session.
            Program.Play("@click UIPauseMenu(Clone)/MainMenu");
            Assert.NotNull(Object.FindObjectOfType<PlayerHUD>());
            Program.Play("@click UIPauseMenu(Clone)/MainMenu");
            EngineHost.Wait(2f);
            Assert.NotNull(Object.FindObjectOfType<MainMenuScene>());
            Assert.Null(RefugeesGame.currentSession);
        }

        [Fact]
        public void ConfigFileRoundTrip()
        {
            string path = Path.Combine(Path.GetTempPath(), "refugees_config_" + System.Guid.NewGuid().ToString("N"));
            try
            {
                // '#' starts a comment; the spaces between key and value are dropped
                File.WriteAllText(path, "# comment\r\nSETTINGS_language   ru\r\n");
                // The handwritten file is read, a float is added and the file is written back. The
                // round trip must keep the string and the float and create no key from the comment
                // line.
                ConfigMap map = null;
                ConfigIO.Read(path, ref map);
                map.Set("SETTINGS_soundVolume", 0.5f);
                ConfigIO.Write(path, map);

                ConfigMap read = null;
                Assert.Equal(ConfigIO.MESSAGE.SUCCESS, ConfigIO.Read(path, ref read));
                string language = null;
                float volume = 0f;
                Assert.True(read.GetString("SETTINGS_language", ref language));
                Assert.True(read.GetFloat("SETTINGS_soundVolume", ref volume));
                Assert.Equal("ru", language);
                Assert.Equal(0.5f, volume);
                Assert.False(read.GetString("comment", ref language));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingLocalizationIdIsShownAsTheId()
        {
            GameFixture.Boot();
            // An unknown ID falls back to the ID itself, and Format fills {0} as string.Format
            // does.
            Assert.Equal("no_such_id", new LText("no_such_id", 3).GetText());
            Assert.Equal("Day 3", LText.Format("Day {0}", 3));
        }
    }
}
