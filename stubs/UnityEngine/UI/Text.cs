// Stand-in for UnityEngine.UI.Text (Unity UI): the label's string (the start's `screen` prints it).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
