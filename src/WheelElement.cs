/*
 * Draws one wheel sector, a coin, free-spins, key or lock icon or a multiplier text, and can turn
 * it into a trigger area for finding the winning sector. GetElementType maps the type strings that
 * come in to WheelElementType, and SetState stores amount and type and arranges the icon and text.
 * InitiateWinSector and DeinitiateWinSector add and remove the trigger collider and event
 * translator as a pair.
 */
using UnityEngine;

public class WheelElement
    : AdvancedMonoBehaviour
{
    private const string COIN_SPRITE = "coin";
    private const string LOCK_SPRITE = "lock";
    private const string KEY_SPRITE = "kay";
    private const string FREE_SPINS_SPRITE = "free_spins";

    private tk2dTextMesh _textField;
    private tk2dSprite _sprite;

    public int amount;
    public WheelElementType type;


    /// <summary>
    /// Both the icon and the text start hidden until SetState picks one or both.
    /// </summary>
    private void Awake()
    {
        _textField = transform.Find("IconText").gameObject.GetComponent<tk2dTextMesh>();
        _sprite = transform.Find("IconSprite").gameObject.GetComponent<tk2dSprite>();

        _textField.gameObject.SetActive(false);
        _sprite.gameObject.SetActive(false);
    }

    public void SetState(int amount, WheelElementType type)
    {
        this.amount = amount;
        this.type = type;

        // All types except the multiplier show the sprite. Only COIN also shows its amount text,
        // placed under the icon.
        if (type != WheelElementType.MULTIPLIER)
        {
            _sprite.gameObject.SetActive(true);
            _textField.gameObject.SetActive(false);

            switch (type)
            {
                case WheelElementType.COIN:
                    _sprite.SetSprite(COIN_SPRITE);
                    _textField.gameObject.SetActive(true);
                    _textField.text = "" + amount;
                    // Icon and text positions and scale are fixed local offsets chosen per type.
                    _sprite.transform.localPosition = new Vector3(1.842f, 0.1628f, 0.0f);
                    _sprite.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                    _textField.transform.localPosition = new Vector3(1.83f, -0.294f, 0);
                    break;

                case WheelElementType.FREE_SPINS:
                    _sprite.SetSprite(FREE_SPINS_SPRITE);
                    _sprite.transform.localPosition = new Vector3(1.81f, -0.025f, 0.0f);
                    _sprite.transform.localScale = new Vector3(1f, 1f, 1);
                    break;

                case WheelElementType.KEY:
                    _sprite.SetSprite(KEY_SPRITE);
                    _sprite.transform.localPosition = new Vector3(0.92f, -0.0258f, 0.0f);
                    _sprite.transform.localScale = new Vector3(1f, 1f, 1);
                    break;

                case WheelElementType.LOCK:
                    _sprite.SetSprite(LOCK_SPRITE);
                    _sprite.transform.localPosition = new Vector3(1.81f, -0.025f, 0.0f);
                    _sprite.transform.localScale = new Vector3(1f, 1f, 1);
                    break;
            }
        }
        else
        {
            _sprite.gameObject.SetActive(false);

            _textField.gameObject.SetActive(true);
            // The multiplier shows only text. For example, amount 3 gives "X 3".
            _textField.text = "X " + amount;
            _textField.transform.localPosition = new Vector3(0.92f, -0.06f, 0);
        }
    }

    public static WheelElementType GetElementType(string sourceType, bool innerWheel)
    {
        switch (sourceType)
        {
            case "coins":
                return WheelElementType.COIN;
            case "mult":
                return WheelElementType.MULTIPLIER;
            case "spin":
                return WheelElementType.FREE_SPINS;
            case "open":
                // The same "open" value becomes KEY on the inner wheel and LOCK on the outer one.
                // Any unknown string also gives KEY.
                return innerWheel ? WheelElementType.KEY : WheelElementType.LOCK;
            default:
                return WheelElementType.KEY;
        }
    }

    public TriggerColliderEventTranslator InitiateWinSector(Vector2 colSize, Vector2 colCenter)
    {
        // Adds a trigger BoxCollider2D of the given size and center, then a
        // TriggerColliderEventTranslator, and returns that translator to the caller.
        BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
        col.size = colSize;
        col.center = colCenter;
        col.isTrigger = true;

        return gameObject.AddComponent<TriggerColliderEventTranslator>();
    }

    public void DeinitiateWinSector()
    {
        // Removes both components added by InitiateWinSector. Unity's Destroy takes effect at the
        // end of the current frame.
        Destroy(gameObject.GetComponent<TriggerColliderEventTranslator>());
        Destroy(gameObject.collider2D);
    }

    public void Highlight()
    {
        // Adds "..." on every call, so "X 3" becomes "X 3..." and then "X 3......" after a second
        // call.
        if (_textField != null)
            _textField.text += "...";
    }
}
