using UnityEngine;

/// <summary>
/// Holds the course this build plays and the app version and store page that go with it.
/// </summary>
public class CourseDataLoader : MonoBehaviour
{
	public CourseData courseData;
	public string min_app_version;
	public string appPage;
}
