// Stand-in for the Facebook SDK sample base class behind Facebook/Unity/Example/Pay.cs: an immediate-mode test menu, drawn only where the engine draws OnGUI.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        protected abstract void GetGui();

        void OnGUI()
        {
            GetGui();
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
            GUILayout.EndHorizontal();
        }

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            Debug.Log(result == null ? "Null response" : result.Cancelled ? "Cancelled: " + result.RawResult : !string.IsNullOrEmpty(result.Error) ? "Error: " + result.Error : "Success: " + result.RawResult);
        }
    }
}
