// Stand-in for Unity's UI module (UnityEngine.UI): the components that the scripts read and write.
// Nothing is drawn; the console host prints the texts and positions.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour { }
}
