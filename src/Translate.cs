/*
 * Share-screen texts, looked up by key on every read; null when the key is missing.
 */
using UnityEngine;
using Caravan.Localization;

public static class Translate
{
    public static string ShareScreenTitle { get { return LocalizationManager.GetString("ShareScreenTitle"); } }
    public static string ShareScreenMessage { get { return LocalizationManager.GetString("ShareScreenMessage"); } }
}
