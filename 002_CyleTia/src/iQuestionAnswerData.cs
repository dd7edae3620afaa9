using System.Collections.Generic;
using Castle.Serialization;

/// <summary>
/// The answers of a question: the correct ones and the chosen ones as answer indices in text,
/// and the attempts made.
/// </summary>
public interface iQuestionAnswerData : iSerializable
{
	IList<string> correctAnswers { get; set; }
	string chosenAnswer { get; set; }
	IList<string> chosenAnswers { get; }
	int numberOfAttempts { get; set; }
	void addChosenAnswer(string addAnswer);
	void removeChosenAnswer(string removeAnswer);
	bool Answered();
}
