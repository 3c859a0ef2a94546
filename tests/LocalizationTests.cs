/*
 * Checks that English texts load with a distinct title and message, that a language value outside
 * the enum keeps the English texts, and that an unknown key returns null and logs a warning.
 */
using System.Collections.Generic;
using Caravan.Localization;
using UnityEngine;
using Xunit;

public class LocalizationTests
{
    [Fact]
    public void AnUnknownLanguageFallsBackToEnglishAndAnUnknownKeyGivesNull()
    {
        using var w = new World();
        var texts = LocalizationManager.Instance;
        texts.LoadLanguage(SystemLanguage.English);
        string title = Translate.ShareScreenTitle;
        Assert.False(string.IsNullOrEmpty(title));
        Assert.NotEqual(title, Translate.ShareScreenMessage);
        texts.LoadLanguage((SystemLanguage)9999);
        Assert.Equal(title, Translate.ShareScreenTitle);

        var logged = new List<LogType>();
        // The handler is added before the lookup, so the warning it logs is caught.
        Application.logMessageReceived += (text, stack, type) => logged.Add(type);
        Assert.Null(LocalizationManager.GetString("NoSuchKey"));
        Assert.Contains(LogType.Warning, logged);
    }
}
