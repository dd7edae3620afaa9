/*
 * Counts every answer check and stores the count as the metric. A correct answer locks the table,
 * completes the page and submits the metrics.
 */
using UnityEngine;

using Castle;
using Castle.Generics;

public class MultChoicePage_Graded_Attempts : MultChoicePage_Graded
{
	public int attempts = 0;

	public MultChoicePage_Graded_Attempts() : base()
	{

	}
	public MultChoicePage_Graded_Attempts (string layoutPath) : base(layoutPath)
	{

	}

	protected override void OnCheckAnswers (cuiButton sender)
	{
		base.OnCheckAnswers (sender);
		// Counts wrong checks too; for example, one wrong check and then a right one gives 2.
		attempts++;
		SABLE_METRIC = attempts.ToString ();
		if (selection == correctChoice) {
			locked = true;

			OnComplete ();
			SubmitMetricsToSable ();
		}
	}
}
