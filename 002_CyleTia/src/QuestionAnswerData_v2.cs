/*
 * Holds one quiz answer record built on AssessmentData, with the question rubric kept in the base
 * RubricID. The correct and chosen answers are comma-joined strings read and written through list
 * properties, and "-1" marks that nothing is chosen. CountCorrect matches the chosen list against
 * the correct list.
 */
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using System.Xml.Serialization;

// Custom class for Quiz purposes.
public class QuestionAnswerData_v2 : AssessmentData, iQuestionAnswerData
{
	/// <summary>
	/// Serialized as an answerMetricValues element holding one answer element per WindowPath.
	/// </summary>
	[XmlArray ("answerMetricValues")]
	[XmlArrayItem ("answer")]
	public List<WindowPath> answerMetricValues = new List<WindowPath>();
	public string correctAnswer = string.Empty;
	private string _chosenAnswer = "-1";

	public QuestionAnswerData_v2 ()
	{
		
	}

	public override string RubricID { 
		get {
			return base.RubricID;
		}
		set {
			base.RubricID = value;
		}
	}

	[XmlIgnore]
	public string questionRubricID {
		// Reads and writes RubricID and is skipped by XmlSerializer.
		get { return RubricID; }
		set { RubricID = value; }
	}

	[XmlIgnore]
	public IList<string> correctAnswers {
		get {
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
			// An empty list stores "-1", and reading that back through correctAnswers gives
			// ["-1"].
			if (this.correctAnswer == string.Empty) {
				this.correctAnswer = "-1";
			}

		}
	}

	[Castle.Serialization.Attribute ("EditorHide", "")]
	public string chosenAnswer {
		get { return _chosenAnswer; }
		set { _chosenAnswer = value; }
	}

	[XmlIgnore]
	public IList<string> chosenAnswers {
		get {
			if (this.chosenAnswer == string.Empty) {
				return new List<string> ();				
			} else if(this.chosenAnswer == "-1") {
				return new List<string> ();		
			} 
			else {
				return new List<string> (this.chosenAnswer.Split (new char[] { ',' }));				
			}
		}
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
		// Replaces the "-1" marker instead of joining to it.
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
		List<string> localList = new List<string> (this.chosenAnswers);
		localList.Remove (removeAnswer);
		setChosenAnswer (localList);
	}

	// Return false if the chosen answer is "-1". Otherwise, return true.
	public bool Answered ()
	{
		if (this._chosenAnswer == "-1") {
			return false;
		} else {
			return true;
		}
	}

	public int CountCorrect() {
		int CountCorrect = 0;
		// Each step of the loop splits both strings again, and duplicate chosen answers each
		// count: correct "A,C" with chosen "A,B,C" gives 2, and chosen "A,A" gives 2.
		for(int i = 0; i < this.chosenAnswers.Count; i++){
			string localChosenAnswer = this.chosenAnswers[i];
			if(this.correctAnswers.Contains(localChosenAnswer))
			{
				CountCorrect++;
			}

		}
		return CountCorrect;
	}
}
