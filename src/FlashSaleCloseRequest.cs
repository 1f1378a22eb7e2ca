/// <summary>
/// Signed call telling the server the flash sale was closed, with no extra parameters.
/// </summary>
public class FlashSaleCloseRequest : SignedServerRequest {

	public FlashSaleCloseRequest() : base() {
		_url = "RegularPromo/closeFlash";
		InitializeParams();
	}

	public override ServerResponse GetResponseInstance() {
		return new FlashSaleCloseResponse();
	}
}
