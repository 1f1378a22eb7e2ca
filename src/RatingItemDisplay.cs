/// <summary>
/// Сркипт отображения свойств элемента рейтингов
/// Меняет содержимое объекта, который ему назначен (в сцене) в зависимости от безанного обекта элемента рейтинга
/// </summary>
public class RatingItemDisplay : AdvancedMonoBehaviour
{
    protected tk2dTextMesh _userName;
    protected tk2dTextMesh _levelText;
    protected tk2dTextMesh _scoreText;
    protected tk2dTextMesh _placeText;
    private bool _itemInitiated;
    
	public Ratings.RatingItem item;
	
    // отображение элемента по инициализации
    protected virtual void InitContent()
    {
        _itemInitiated = true;
    }

    // set Ratings.RatingItem as a baseObject for this display
    public virtual void SetRatingItem(Ratings.RatingItem item)
    {
		
        this.item = item;

        // init content
        if (!_itemInitiated)
        {
            // Runs only on the first call; subclasses find their text meshes here, so
            // base.SetRatingItem must come before setting any text.
            InitContent();
        }
    }
}
