using System.Text;
using System.Xml;
using CommonUI.Display.Text;

/// <summary>Turns the game's text markup into text for the rich text layers.</summary>
public class UIFactory
{
    private static UIFactory mInstance;

    public static UIFactory Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new UIFactory();
            }
            return mInstance;
        }
    }

    /// <summary>The text of the document in order, a br element becoming lineBreak ("\n" when
    /// null).</summary>
    public AttributedString DecodeAttributedString(XmlDocument doc, string lineBreak)
    {
        StringBuilder sb = new StringBuilder();
        if (doc != null && doc.DocumentElement != null)
        {
            Decode(doc.DocumentElement, lineBreak ?? "\n", sb);
        }
        return new AttributedString(sb.ToString());
    }

    static void Decode(XmlNode node, string lineBreak, StringBuilder sb)
    {
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child is XmlCharacterData && !(child is XmlComment))
            {
                sb.Append(child.Value);
            }
            else if (child is XmlElement && child.Name == "br")
            {
                sb.Append(lineBreak);
            }
            else
            {
                Decode(child, lineBreak, sb);
            }
        }
    }
}
