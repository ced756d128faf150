public class RequestResult {
	public bool request_state;
	public string request_data;

	public RequestResult(bool state, string data) {
		request_state = state;
		request_data = data;
	}
}
