/*
 * Holds a rubric ID, a metric value and an attempt count for one assessed item, and posts the
 * metric value to cmManager as a high-priority user-action event keyed by the rubric ID.
 */
using System;
using Castle;
using Castle.Serialization;
using Attribute = Castle.Serialization.Attribute;

public class AssessmentData : iSerializable
{
	private String _RubricID = String.Empty;
	virtual public String RubricID
	{
		get
		{
			return _RubricID;
		}

		set
		{
			_RubricID = value;
		}
	}

	[Attribute("EditorHide")]
	public String MetricValue = String.Empty;

	int _numberOfAttempts;
	[Attribute("EditorHide")]
	public int numberOfAttempts
	{
		get { return _numberOfAttempts; }
		set { _numberOfAttempts = value; }
	}

	public AssessmentData()
	{

	}

	public AssessmentData( String defaultRubricID)
	{
		RubricID = defaultRubricID;
	}
	virtual public void sendMetricValue()
	{
		// Sends whatever MetricValue holds at call time, so callers set it first.
		cmManager.get().addEvent(RubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, String.Empty, MetricValue);
	}
}
