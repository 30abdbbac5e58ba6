/*
 * Shows either an unsigned count or a text on a badge, never both. Each setter hides the other
 * display, deactivates the whole badge on zero or empty input, and otherwise widens the background
 * through Width. The getters report zero or an empty string whenever the badge or the matching
 * display is inactive.
 */
using UnityEngine;

public class   UIBadge : MonoBehaviour
{
    public UIWidget         Bg;
    public UINumber         Number;
    public UILabel          Label;

    public float            StartWidth;
    public float            AddWidth;

    public uint NumberValue
    {
        set
        {
            if (null != Number)
            {
                if (null != Label)
                {
                    Label.gameObject.SetActive(false);
                }

                // A zero count hides the badge entirely, so reading NumberValue afterwards returns
                // 0.
                bool    bactive = 0 != value;
                gameObject.SetActive(bactive);

                if (bactive)
                {
                    Number.gameObject.SetActive(true);                    
                    Number.Value            = value;

                    // Each unit of Number.Length adds AddWidth, counted as at least one; e.g.
                    // StartWidth 20, AddWidth 8 and a length of 3 give 20 + 24 = 44.
                    Width                   = StartWidth + (AddWidth * Mathf.Max(Number.Length, 1));
                }
            }
        } 
        get
        {
            return (gameObject.activeSelf ? (((null != Number) && Number.gameObject.activeSelf) ? Number.Value : 0) : 0);
        }
    }

    public string TextValue
    {
        set
        {
            if (null != Label)
            {
                if (null != Number)
                {
                    Number.gameObject.SetActive(false);
                }

                bool    bactive = !string.IsNullOrEmpty(value);
                gameObject.SetActive(bactive);
                
                if (bactive)
                {
                    Label.gameObject.SetActive(true);

                    // The null branch cannot be reached here, because a null value already made
                    // bactive false.
                    Label.text              = null == value ? string.Empty : value;
                    // Needed width is the label's scaled size plus the horizontal offset between
                    // Bg and Label, scaled by NGUIPosition.ManualHalfW, plus one unit of margin.
                    float   minWidth        = Label.relativeSize.x * Label.cachedTransform.localScale.x;
                    float   labelOffset     = ((Bg.transform.position.x - Label.transform.position.x) * NGUIPosition.ManualHalfW);

                    minWidth                += labelOffset + 1f;
                    float   minAddWidth     = StartWidth + AddWidth;

                    // The width never falls below StartWidth + AddWidth, the same width a
                    // one-digit count gets.
                    Width                   = Mathf.Max(minWidth, minAddWidth);
                }
            }
        }
        get
        {
            return (gameObject.activeSelf ? (((null != Label) && Label.gameObject.activeSelf) ? Label.text : string.Empty) : string.Empty);
        }
    }

    public float Width
    {
        set
        {
            // Only the x scale of Bg changes; y and z keep their values. Bg must be assigned for
            // this and for the TextValue setter.
            Vector3     scale   = Bg.transform.localScale;
            scale.x = value;

            Bg.transform.localScale     = scale;
        }

        get
        {
            return Bg.transform.localScale.x;
        }
    }
}
