using System;
using System.Linq;
using QuoteTest.Scripts.Utilities.Themes.ThemeResources;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Themes
{
    /// <summary>
    /// Puts the light or dark theme dictionary into the application resources. The chosen mode is
    /// kept on the device; System follows the phone's theme.
    /// </summary>
    public class ThemeManager
    {
        public enum ThemeMode
        {
            System,
            Light,
            Dark
        }

        private const string ThemeModeKey = "ThemeMode";

        public static ThemeManager Instance = new ThemeManager();

        public event Action OnChanged;

        private ThemeMode themeMode = ThemeMode.System;

        private ThemeManager() { }

        /// <summary>
        /// Reads the stored mode; LoadTheme applies it.
        /// </summary>
        public void Initialize()
        {
            if (PlayerPrefsUtil.HasKey(ThemeModeKey))
            {
                themeMode = (ThemeMode)PlayerPrefsUtil.GetInt(ThemeModeKey);
            }
        }

        public void LoadTheme()
        {
            bool dark = themeMode == ThemeMode.Dark ||
                        (themeMode == ThemeMode.System && Application.Current.RequestedTheme == OSAppTheme.Dark);

            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (var theme in mergedDictionaries.Where(d => d is LightTheme || d is DarkTheme).ToList())
            {
                mergedDictionaries.Remove(theme);
            }

            mergedDictionaries.Add(dark ? (ResourceDictionary)new DarkTheme() : new LightTheme());

            OnChanged?.Invoke();
        }

        /// <summary>
        /// The plain light/dark choice of the older settings page.
        /// </summary>
        public enum Themes
        {
            Light,
            Dark
        }

        public static Themes CurrentTheme()
        {
            return Application.Current.Resources.MergedDictionaries.Any(d => d is DarkTheme) ? Themes.Dark : Themes.Light;
        }

        public static void ChangeTheme(Themes theme)
        {
            Instance.SetThemeMode(theme == Themes.Dark ? ThemeMode.Dark : ThemeMode.Light);
        }

        public ThemeMode GetCurrentThemeMode()
        {
            return themeMode;
        }

        public void SetThemeMode(ThemeMode mode)
        {
            themeMode = mode;
            PlayerPrefsUtil.Add(ThemeModeKey, (int)mode);
            LoadTheme();
        }
    }
}
