/*
 * Builds a scrolling credits list from the "Credits" XML resource and moves it upward every frame.
 * Start records the panel's resting position, resets the running y offset and then loads the XML.
 * Each CreditsEntry with both a type and a value becomes a UILabel placed at the current offset,
 * and the offset then drops by that label's height. Update keeps nudging the panel up until its
 * local y passes the total height of the stacked labels. onSwitchMiddle puts the panel back at the
 * recorded start so the scroll plays again.
 */
using UnityEngine;
using Valbezo.Utils;

public class CreditsMenu : MonoBehaviour
{
    [SerializeField]
    private UIPanel _creditsPanel;
    [SerializeField]
    private UIFont _font;
    [SerializeField]
    private float _fontSizeName = 30;
    [SerializeField]
    private float _fontSizeTitle = 50;
    [SerializeField]
    private float _fontSizeSubTitle = 40;
    [SerializeField]
    private float _fontSizeLegalMention = 30;

    [SerializeField]
    private Color _nameColor = Color.black;

    [SerializeField]
    private Color _titleColor = Color.black;

    [SerializeField]
    private Color _subTitleColor = Color.black;

    [SerializeField]
    private Color _legalMentionColor = Color.black;
	
	[SerializeField]
    private float _movingTime = 1000f;

    /// <summary>
    /// Running y for the next label: 0 before loading, then minus the sum of every placed label's
    /// height, so its negation is the full content height that Update scrolls to.
    /// </summary>
    private float _yPos;
	
	private float _vDisp;

    private Vector3 _startPos;

    private void Start()
    {
        _startPos = _creditsPanel.transform.localPosition;
        // Must be reset before LoadConfigXml, which reads and lowers it for each entry.
        _yPos = 0f;
        LoadConfigXml();
		// Per-frame step, not scaled by frame time: the default 1000 gives 0.001 units each frame.
		_vDisp = 1f / _movingTime;
    }

    private void OnEnable()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
    }

    private void OnDisable()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
    }

    private void onSwitchMiddle()
    {
        _creditsPanel.transform.localPosition = _startPos;
    }

    private void Update()
    {
        // Scrolling continues while the truncated local y is at most the content height; with
        // labels of 50 and 30 it stops once y reaches 81.
        if ((-_yPos) >= (int)_creditsPanel.transform.localPosition.y)
            _creditsPanel.transform.position += new Vector3(0f, _vDisp, 0f);
    }

    private void CreateElement(string sType, string sValue)
    {
        var widget = NGUITools.AddWidget<UILabel>(_creditsPanel.gameObject);
        widget.font = _font;
        
        // Types match case-sensitively; an unknown type keeps the label's default color and scale,
        // yet it is still placed and counted in the offset.
        if (sType.Equals("Name"))
        {
            widget.color = _nameColor;
            widget.transform.localScale = new Vector3(_fontSizeName, _fontSizeName, 1);
        }

        if (sType.Equals("Title"))
        {
            widget.color = _titleColor;
            widget.transform.localScale = new Vector3(_fontSizeTitle, _fontSizeTitle, 1);
        }

        if (sType.Equals("SubTitle"))
        {
            widget.color = _subTitleColor;
            widget.transform.localScale = new Vector3(_fontSizeSubTitle, _fontSizeSubTitle, 1);
        }

        if (sType.Equals("LegalMention"))
        {
            widget.color = _legalMentionColor;
            widget.transform.localScale = new Vector3(_fontSizeLegalMention, _fontSizeLegalMention, 1);
        }

        widget.text = sValue;
        widget.transform.localPosition = new Vector3(0f, _yPos, -1f);

        // Example: a Title then a Name at the default sizes land at y 0 and -50, leaving the
        // offset at -80.
        _yPos -= widget.transform.localScale.y;
        _creditsPanel.AddWidget(widget);
    }

    private void LoadConfigXml()
    {
        TextAsset creditsFile = (TextAsset)Resources.Load("Credits");
        XMLParser parser = new XMLParser(creditsFile.text);
        XMLElement configNode = parser.Parse();
        if (configNode == null)
        {
            Debug.LogError("[Credits] Unable to find or load the credits XML file!");
            return;
        }

        // The order of the children is the order on screen, top to bottom.
        foreach (IXMLNode child in configNode.Children)
        {
            string type = null;
            string value = null;
            
            if (!child.value.Equals("CreditsEntry"))
            {
                Debug.LogWarning("[Credits] Unexpected entry: " + child.value);
                continue;
            }
            
            // If an attribute repeats, the last one wins; attributes with other names are ignored.
            foreach (XMLAttribute node in child.Attributes)
            {
                if (node.name.Equals("type"))
                {
                    type = node.value;
                }
                else if (node.name.Equals("value"))
                {
                    value = node.value;
                }
            }
            if (type == null || value == null)
            {
                Debug.LogError("[Credits] Could not find required attributes 'type' and 'value' in CreditsEntry.");
                continue;
            }
            
            CreateElement(type, value);
        }
    }
}
