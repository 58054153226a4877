/*
 * Builds shop list entries. The abstract base shows a ShopData item's icon, name and price, marks
 * it as owned, and toggles its outline and optional preview when selected. Each subclass keeps the
 * typed id of one kind of item and records it before handing the data to the base Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lordetra.Shop;

public abstract class ShopItemRoot : MonoBehaviour, ISoloButtons<ShopData>
{
    public ShopData shopData { get; private set; }

    // Property
    private RectTransform rect;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    public RectTransform Rect
    {
        get
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }

            return rect;
        }
    }

    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_Text nameText, priceText;
    [SerializeField] private GameObject sellImage;
    [SerializeField] private GameObject outline;

    [Header("Preview")]
    [SerializeField] private GameObject previewPanel;

    // Value
    private User user;

    // MonoBehaviour
    public virtual void Setup(ShopData shopData)
    {
        this.shopData = shopData;
        iconImage.sprite = shopData.icon;

        nameText.text = shopData.name;
        priceText.text = shopData.price.ToString("#,##0");

        // The current user is read on every Setup, and UpdateContent checks ownership against this
        // cached user.
        user = BundlePackage.user;
        this.OnSwitchSelected(false);

        this.UpdateContent();
    }

    /// <summary>
    /// Shows the owned mark for gear, hit and icon items by their id; any other ShopData type
    /// leaves the mark as it was.
    /// </summary>
    protected void UpdateContent()
    {
        if(shopData is ShopDataGear dataGear)
        {
            sellImage.SetActive(user.IsHaveItem(dataGear.id));
        }
        else if (shopData is ShopDataHit dataHit)
        {
            sellImage.SetActive(user.IsHaveItem(dataHit.id));
        }
        else if (shopData is ShopDataIcon dataIcon)
        {
            sellImage.SetActive(user.IsHaveItem(dataIcon.id));
        }
    }

    public void OnSwitchSelected(bool isOn)
    {
        outline.SetActive(isOn);
        // The preview panel is optional and only toggled when assigned.
        if (previewPanel != null)
        {
            previewPanel.SetActive(isOn);
        }
    }
}

public class ShopItemGear : ShopItemRoot
{
    private SKIN_ID id;
    public SKIN_ID ID { get { return id; } }
    /// <summary>
    /// If the data is not a ShopDataGear, id keeps its previous value, which is the default on
    /// first use.
    /// </summary>
    public override void Setup(ShopData shopData)
    {
        if (shopData is ShopDataGear dataGear)
        {
            id = dataGear.id;
        }

        base.Setup(shopData);
    }
}

public class ShopItemSE : ShopItemRoot
{
    private HIT_ID id;
    public HIT_ID ID { get { return id; } }
    public override void Setup(ShopData shopData)
    {
        if (shopData is ShopDataHit dataHit)
        {
            id = dataHit.id;
        }

        base.Setup(shopData);
    }
}

public class ShopItemIcon : ShopItemRoot
{
    private ICON_ID id;
    public ICON_ID ID { get { return id; } }
    public override void Setup(ShopData shopData)
    {
        if (shopData is ShopDataIcon dataIcon)
        {
            id = dataIcon.id;
        }

        base.Setup(shopData);
    }
}
