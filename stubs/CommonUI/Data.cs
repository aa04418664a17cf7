// Stand-in for the maker's UI library (CommonUI.Data): text anchors and image layout styles; see README.
namespace CommonUI.Data
{
    public enum TextAnchor
    {
        C_T,
        MIDDLE_CENTER,
        MiddleCenter = MIDDLE_CENTER,
    }

    /// <summary>How a layout draws its image; nothing is drawn here, the style is only held.</summary>
    public enum UILayoutStyle
    {
        IMAGE_STYLE_SIMPLE,
        IMAGE_STYLE_CENTERED,
        IMAGE_STYLE_CENTER_STRETCHED,
        IMAGE_STYLE_CENTER_TOP_2,
        IMAGE_STYLE_BACK_ICON,
        IMAGE_STYLE_BACK_TOP,
        IMAGE_STYLE_TEILE,
        IMAGE_STRETCH,
        IMAGE_STRETCH_INNER,
        SCALE_ALL,
        SCALE_TO_FIT,
        kLayout_Fill,
    }
}
