using UnityEngine;
using System.Xml.Serialization;

using Castle;

/// <summary>
/// Question-and-answer module data that adds the text shown for a guide choice.
/// </summary>
public class GuideChoiceData : CyleTia.QuestionAnswerModuleData {

    #region Options
    public dtTextAlias choiceText = new dtTextAlias();
    #endregion
}
