/// <summary>
/// Signed request listing all gifts; the reply is parsed as GetGiftsResponse.
/// </summary>
public class GetGiftsRequest : SignedServerRequest 
{
	public GetGiftsRequest() : base()
	{
		_url = "Gift/getAll";		
		InitializeParams();
	}
	
	public override ServerResponse GetResponseInstance() 
	{
		return new GetGiftsResponse();
	}
}
