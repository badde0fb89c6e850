using System;

/// <summary>
/// The player's registration as the server gave it; saved and loaded whole.
/// </summary>
[Serializable]
public class ServerRegistrationData
{
	public DateTime licenseExpiryDate;
	public DateTime completionDate;
	public string licence_code = string.Empty;
	public string rapid_response_code = string.Empty;
}
