/*
 * Holds a quiz's question IDs, answer values, correct answer indexes and chosen answer indexes,
 * where -1 marks an unanswered question. The chosen answers list pads itself with -1 up to the
 * question count on every access, so callers can index by question without filling it first.
 */
using System.Collections.Generic;
using System.Linq;
using Castle.Serialization;
using System.Xml.Serialization;

public class MultipleChoiceData : iSerializable
{
	[XmlArray("questionRubricIDs"),XmlArrayItem( "question" )]
	public List<string> questionRubricIDs = new List<string>();


	[XmlArray("answerMetricValues"),XmlArrayItem( "answer" )]
	public List<string> answerMetricValues = new List<string>();
	/// <summary>
	/// array the size of amount of questions. each elem is the index of the answerMetricValues
	/// </summary>
	[XmlArray("correctAnswers"),XmlArrayItem( "correctAnswer" )]
	public List<int> correctAnswers = new List<int>();

	[XmlArray("chosenAnswers")]
	public List<int> _chosenAnswers = new List<int>();


	private void init()
	{
		//set all answers to -1
		while (_chosenAnswers.Count < questionRubricIDs.Count)
		{
			// Pads but never trims: with 3 questions and 1 stored answer, two -1 entries are
			// added, and any entries beyond the question count stay.
			_chosenAnswers.Add(-1);
		}
	}

	[XmlIgnore]
	public List<int> chosenAnswers { get{
			init();
			return _chosenAnswers;}
		set { _chosenAnswers = value; } }

	public void setChosenAnswer(int questionIndex, int answer)
	{
		init();
		_chosenAnswers[questionIndex] = answer;

	}

	public void removeChosenAnswer(int questionIndex)
	{
		init();
		_chosenAnswers[questionIndex] = -1;
	}
		public string getCorrectAnswerForQuestion(int index)
		{
			// Maps the stored correct index to its answer value, so correctAnswers needs an
			// in-range index for this question.
			return answerMetricValues[correctAnswers[index]];
		}

		public string getChosenAnswerForQuestion(int index)
	{
		// Only meaningful once the question has an answer, since the stored index is used
		// directly.
		return answerMetricValues[chosenAnswers[index]];
	}

	public bool allAnswered()
	{
		// Returns true for zero questions, because padding adds nothing and the loop finds no -1.
		foreach (int ans in chosenAnswers)
		{
			if (ans == -1) return false;
		}
		return true;
	}
}
