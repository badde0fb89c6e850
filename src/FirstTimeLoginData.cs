using System;

/// <summary>
/// The registration answer of the server, read by DecodeLoginRequest and DecodePinCodeResponse.
/// </summary>
[Serializable]
public class FirstTimeLoginData
{
	[Serializable]
	public class PlayerRegistration
	{
		public string licence_code;
		public string public_id;
		public string rapid_response_code;
		public string target_completed_at;
	}

	public string licence_expiry;
	public string player_name;
	public PlayerRegistration player_registration;
}
