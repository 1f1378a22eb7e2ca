/// <summary>
/// Fills a leader row with the name, found under Ribbon, and the level; place is not shown.
/// </summary>
public class LeaderRatingItemDisplay : RatingItemDisplay
{
    protected override void InitContent()
    {
        base.InitContent();
        _userName = transform.Find("Ribbon/UserName").gameObject.GetComponent<tk2dTextMesh>();
        _levelText = transform.Find("LevelField").gameObject.GetComponent<tk2dTextMesh>();
    }

    public override void SetRatingItem(Ratings.RatingItem item)
    {
        // The base call runs InitContent once, finding the meshes before they are written.
        base.SetRatingItem(item);

        _userName.text = item.DisplayName;
        _levelText.text = item.level.ToString();
    }
}
