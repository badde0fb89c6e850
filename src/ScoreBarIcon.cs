/*
 * Draws one player marker: Start caches the rest positions of its line parts, and Draw, called by
 * the score bar, stretches line[1] toward a target x and moves line[2] and line[3] by the same
 * local offset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ScoreBarIcon : MonoBehaviour
{
	public Image image;
	public TextMeshProUGUI playerName;
	public TextMeshProUGUI score;
	private Vector3[] localPosition;

	public RectTransform[] line = new RectTransform[4];

	private void Start()
	{
		localPosition = new Vector3[line.Length];
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i])
			{
				localPosition[i] = line[i].transform.localPosition;
			}
		}
	}

	public void Draw(Vector3 position)
	{
		position = transform.InverseTransformPoint(position);
		position.x = (Mathf.Floor(position.x));
		var scale = line[1].transform.localScale;
		scale.x = (position.x - localPosition[1].x);
		// Adds 3 units in the stretch direction; a zero distance becomes -3.
		if (scale.x > 0) {
			scale.x += 3;
		} else {
			scale.x -= 3;
		}
		line[1].localScale = scale;

		line[2].localPosition = localPosition[2] + position;
		line[3].localPosition = localPosition[3] + position;
	}
}
