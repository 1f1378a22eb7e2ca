/// <summary>
/// Fills a normal rating row with name, level and place, each read from a direct child text mesh.
/// </summary>
public class NormalRatingItemDisplay : RatingItemDisplay
{
    protected override void InitContent()
    {
        base.InitContent();
        _userName = transform.Find("UserName").gameObject.GetComponent<tk2dTextMesh>();
        _levelText = transform.Find("LevelField").gameObject.GetComponent<tk2dTextMesh>();
        _placeText = transform.Find("PlaceField").gameObject.GetComponent<tk2dTextMesh>();
    }

    public override void SetRatingItem(Ratings.RatingItem item)
    {
        // On first use the base call runs InitContent, so all three meshes exist before the writes
        // below.
        base.SetRatingItem(item);

        _userName.text = item.DisplayName;
        _levelText.text = item.level.ToString();
        _placeText.text = item.place.ToString();
    }
}
