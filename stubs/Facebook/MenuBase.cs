// Stand-in for the Facebook SDK example's MenuBase and LogView (Facebook.Unity.Example; the SDK is not here):
// a menu drawn with OnGUI from the subclass's GetGui, then its Status line, and results shown there and logged.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        protected string Status { get; set; }

        protected abstract void GetGui();

        protected void OnGUI()
        {
            GetGui();
            if (!string.IsNullOrEmpty(Status))
                GUILayout.Label(Status);
        }

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
                Status = "Null Response";
            else if (!string.IsNullOrEmpty(result.Error))
                Status = "Error: " + result.Error;
            else if (result.Cancelled)
                Status = "Cancelled: " + result.RawResult;
            else if (!string.IsNullOrEmpty(result.RawResult))
                Status = "Success: " + result.RawResult;
            else
                Status = "Empty Response";
            LogView.AddLog(GetType().Name + " " + Status);
        }
    }

    public static class LogView
    {
        public static void AddLog(string log)
        {
            Debug.Log(log);
        }
    }
}
