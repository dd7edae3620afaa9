/*
 * Holds one quiz answer record, keeping the correct and chosen answers as comma-joined strings
 * that the list properties split and rebuild. A chosenAnswer of "-1" marks that nothing is chosen.
 * addChosenAnswer and removeChosenAnswer edit the chosen answers through that list view.
 */
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using System.Xml.Serialization;

// Custom class for Quiz purposes.
public class QuestionAnswerData : iQuestionAnswerData
{
	private int _numberOfAttempts = 0;
	public string questionRubricID = string.Empty;
	public List<string> answerMetricValues = new List<string> ();
	public string correctAnswer = string.Empty;
	private string _chosenAnswer = "-1";

	public QuestionAnswerData ()
	{
		
	}
	
	[XmlIgnore]
	public IList<string> correctAnswers {
		get {
			// An empty string gives an empty list; otherwise the string is split on commas, so
			// "A,C" gives ["A","C"] and a stored "-1" gives ["-1"].
			if (this.correctAnswer == string.Empty) {
				return new List<string> ();				
			} else {
				return new List<string> (this.correctAnswer.Split (new char[] { ',' }));				
			}
		}
		set {
			this.correctAnswer = string.Empty;
			for (int i = 0; i < value.Count; ++i) {
				if (i > 0) {
					this.correctAnswer += ",";
				}
				this.correctAnswer += value [i];
			}
			// An empty list stores "-1" rather than an empty string.
			if (this.correctAnswer == string.Empty) {
				this.correctAnswer = "-1";
			}

		}
	}

	public string chosenAnswer {
		get { return _chosenAnswer; }
		set { _chosenAnswer = value; }
	}

	[XmlIgnore]
	public IList<string> chosenAnswers {
		get {
			if (this.chosenAnswer == string.Empty) {
				return new List<string> ();				
			} else {
				return new List<string> (this.chosenAnswer.Split (new char[] { ',' }));				
			}
		}
	}

	[Castle.Serialization.Attribute ("EditorHide", "")]
	public int numberOfAttempts {
		get { return _numberOfAttempts; }
		set { _numberOfAttempts = value; }
	}

	protected void setChosenAnswer (List<string> value)
	{
		this.chosenAnswer = string.Empty;
		for (int i = 0; i < value.Count; ++i) {
			if (i > 0) {
				this.chosenAnswer += ",";
			}
			this.chosenAnswer += value [i];
		}
		if (this.chosenAnswer == string.Empty) {
			this.chosenAnswer = "-1";
		}
	}

	public void addChosenAnswer (string addAnswer)
	{
		// The "-1" marker is replaced rather than joined, so adding "B" and then "D" gives "B" and
		// then "B,D".
		if (this.chosenAnswer == "-1") {
			this.chosenAnswer = addAnswer;
		} else {
			List<string> localList = new List<string> (this.chosenAnswers);
			localList.Add (addAnswer);
			setChosenAnswer (localList);
		}
	}

	public void removeChosenAnswer (string removeAnswer)
	{
		// Removes only the first match; removing the last answer resets chosenAnswer to "-1".
		List<string> localList = new List<string> (this.chosenAnswers);
		localList.Remove (removeAnswer);
		setChosenAnswer (localList);
	}

	// Return false if the chosen answer is "-1". Otherwise, return true.
	public bool Answered ()
	{
		// Only the exact string "-1" counts as unanswered, so an empty string reads as answered.
		if (this._chosenAnswer == "-1") {
			return false;
		} else {
			return true;
		}
	}
}
