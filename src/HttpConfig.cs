/// <summary>
/// Holds the server base URLs for API calls and for fetching image files.
/// </summary>
public class HttpConfig {
	public const string BASE_URL = "http://app.fabricshop.example/api/";
	public const string BASE_IMAGE_URL = "http://app.fabricshop.example/api/image/";
}
