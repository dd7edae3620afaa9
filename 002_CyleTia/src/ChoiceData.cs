/*
 * Adds no members, so a choice uses QuestionAnswerModuleData unchanged.
 */
using UnityEngine;
using CyleTia;

public class ChoiceData : QuestionAnswerModuleData
{
}
