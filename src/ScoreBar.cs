/*
 * Lays out a horizontal score bar every frame: it picks a score window from up to three player
 * scores, maps scores into a span as wide as the distance between two marker objects, places the
 * player icons and a rounding marker, then positions and stretches the red, bronze, silver and
 * gold segments. Rescale, built from RangeMax and Scale, is the shared mapping and relies on the
 * low and range fields that Update recomputes before drawing.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScoreBar : MonoBehaviour
{
	public GameObject wStart;
	public GameObject wEnd;
	public GameObject red;
	public GameObject bronze;
	public GameObject silver;
	public GameObject gold;
	public GameObject end;


	public ScoreBarIcon previous;
	public ScoreBarIcon me;
	public ScoreBarIcon next;
	public Image roundBack;
	public Image roundFront;

	/// <summary>
	/// A negative value hides that icon and leaves it out of the window bounds.
	/// </summary>
	public float scoreNormalizedPrevious = 0.1f;
	public float scoreNormalizedMe       = 0.75f;
	public float scoreNormalizedNext     = 0.95f;

	/// <summary>
	/// Red ends at scoreFail, bronze at scoreBronze and silver at scoreSilver; gold runs from
	/// scoreSilver to 1.
	/// </summary>
	public float scoreFail          = 0.70f;
	public float scoreBronze        = 0.80f;
	public float scoreSilver        = 0.90f;
	public float roundNormalized    = 0.125f;
	public float roundScoreNormalized = 0.5f;

	public float width = 600;
	private float high = 1f;
	/// <summary>
	/// Divides the centered offset, so a value above 1 leaves a margin at both ends of the bar.
	/// </summary>
	public float rangeMax = 1.1f;

	public bool recalculate
	{
		set
		{
			recalcCount = 4;
		}
	}

	void Start()
	{
	}

	private int recalcCount = 4;
	public float left;
	public float right;
	public float positionWidth;

	/// <summary>
	/// Measures the bar span in world x; called first in Update so Rescale uses this frame's width.
	/// </summary>
	void GetPositionWidth()
	{
		left = wStart.transform.position.x;
		right = wEnd.transform.position.x;
		positionWidth = right - left;
	}

	private float range = 0f;
	private float low = 0f;

	/// <summary>
	/// Centers and shrinks a score within the window: with low 0.1, range 0.85 and rangeMax 1.1,
	/// 0.1 gives -0.5/1.1 ≈ -0.455 and 0.95 gives ≈ 0.455.
	/// </summary>
	public float RangeMax(float value, float baseValue)
	{
		float retVal = value - baseValue;
		retVal = retVal / range;
		retVal -= 0.5f;
		retVal /= rangeMax;
		return retVal;
	}

	/// <summary>
	/// Turns a centered ratio into an offset from 0 to scalar: with 600, -0.455 becomes 27.3 and
	/// 0.455 becomes 572.7.
	/// </summary>
	public float Scale(float ratio, float scalar)
	{
		ratio *= scalar;
		ratio += scalar * 0.5f;
		return ratio;
	}

	public float Rescale(float score, float scalar, float baseValue)
	{
		var normalizedValue = RangeMax(score, baseValue);
		return Scale(normalizedValue, scalar);
	}

	public float Rescale(float score, float scalar)
	{
		var normalizedValue = RangeMax(score, low);
		return Scale(normalizedValue, scalar);
	}

	void Update()
	{
		GetPositionWidth();

		recalcCount--;

		range = 0f;
		low = 0f;
		high = 1f;

		previous.gameObject.SetActive(false);
		me.gameObject.SetActive(false);
		next.gameObject.SetActive(false);

		// high comes from next if present, else from me; low comes from previous if present, else
		// from me. The defaults give low 0.1, high 0.95 and range 0.85.
		if (scoreNormalizedNext >= 0)
		{
			high = scoreNormalizedNext;

			if (scoreNormalizedPrevious >= 0)
			{
				low = scoreNormalizedPrevious;
			}
			else
			{
				low = scoreNormalizedMe;
			}
		}
		else
		{
			high = scoreNormalizedMe;

			if (scoreNormalizedPrevious >= 0)
			{
				low = scoreNormalizedPrevious;
			}
			else
			{
				low = scoreNormalizedMe;
			}
		}


		range = high - low;

		// if line is too small
		if (range == 0f)
		{
			// Equal bounds would make RangeMax divide by zero, so the window falls back to the
			// full 0 to 1 scale.
			low = 0f;
			range = 1f;
		}

		if (roundBack && roundFront)
		{
			var size = roundBack.gameObject.GetComponent<RectTransform>().sizeDelta;
			// width spans range*rangeMax score units, so the defaults give 600*0.125/(0.85*1.1) ≈
			// 80.2 for the back image and half of that, ≈ 40.1, for the front.
			size.x = width * roundNormalized / (range * rangeMax);
			roundBack.gameObject.GetComponent<RectTransform>().sizeDelta = size;

			size.x *= roundScoreNormalized;
			roundFront.gameObject.GetComponent<RectTransform>().sizeDelta = size;

			var position = roundBack.transform.position;
			position.x = Rescale(scoreNormalizedMe, positionWidth);
			roundBack.transform.position = position;
		}
		
		if (scoreNormalizedPrevious >= 0)
		{
			previous.gameObject.SetActive(true);

			var position = previous.transform.position;
			position.x = Rescale(scoreNormalizedPrevious, positionWidth);
			previous.Draw(position);
		}

		if (scoreNormalizedMe >= 0)
		{
			me.gameObject.SetActive(true);

			var position = me.transform.position;
			position.x = Rescale(scoreNormalizedMe, positionWidth);
			me.Draw(position);
		}

		if (scoreNormalizedNext >= 0)
		{
			next.gameObject.SetActive(true);

			var position = next.transform.position;
			position.x = Rescale(scoreNormalizedNext, positionWidth);
			next.Draw(position);
		}
		
		

		// Draw lines
		var position2 = red.transform.position;
		// Markers are placed left to right, each before its segment is scaled, because a segment's
		// x-scale is the local distance from its own marker to the next one.
		position2.x = Rescale(0, positionWidth, low);
		red.transform.position = position2;
		position2.x = Rescale(scoreFail, positionWidth, low);
		bronze.transform.position = position2;

		Vector3 currentHoriz;

    currentHoriz = base.transform.InverseTransformPoint(red.transform.position);
    Vector3 currentHoriz2 = base.transform.InverseTransformPoint(bronze.transform.position);
    Vector3 bronze_ = red.transform.localScale;
		bronze_.x = currentHoriz2.x - currentHoriz.x;
    
		red.transform.localScale = bronze_;


		position2.x = Rescale(scoreBronze, positionWidth, low);
		silver.transform.position = position2;

    currentHoriz = base.transform.InverseTransformPoint(bronze.transform.position);
    currentHoriz2 = base.transform.InverseTransformPoint(silver.transform.position);
    var silver_ = red.transform.localScale;
		silver_.x = currentHoriz2.x  - currentHoriz.x  ;
		bronze.transform.localScale = silver_;

		position2.x = Rescale(scoreSilver, positionWidth, low);
		gold.transform.position = position2;

		currentHoriz = base.transform.InverseTransformPoint(silver.transform.position);
    currentHoriz2 = base.transform.InverseTransformPoint(gold.transform.position);
    var gold_ = gold.transform.localScale;
		gold_.x = currentHoriz2.x  - currentHoriz.x  ;
		silver.transform.localScale = gold_;

		// end marks a normalized score of 1 and closes the gold segment.
		position2.x = Rescale(1f, positionWidth, low);
		end.transform.position = position2;



		currentHoriz = base.transform.InverseTransformPoint(gold.transform.position);
    currentHoriz2 = base.transform.InverseTransformPoint(end.transform.position);
    gold_ = gold.transform.localScale;
		gold_.x = currentHoriz2.x  - currentHoriz.x  ;
		gold.transform.localScale = gold_;
	}


	public class ScoreBarElement
	{
		public GameObject go;
	}

	private void OnEnable()
	{
		recalculate = true;
	}

	private void OnRectTransformDimensionsChange()
	{
		recalculate = true;
	}
}
