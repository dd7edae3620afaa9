/*
 * Project updater that corrects one saved answer in the Case_SynapticTransmission module.
 * validToApply accepts only projects whose version string exactly matches an entry in
 * compatibleVersions; applyUpdate then finds the page file by UID and, only when that page is
 * stored as a file, deserializes it, rewrites the widget's sixth answer metric string if it still
 * holds the old value, and writes the page back to the same path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

using Castle;
using Castle.Utilities;

using CyleTia;
using CyleTia.Widgets;
using CyleTia.Case;
using Page = CyleTia.Case.Page;

public class Update_PostTreatAnalyzeQAAnswer : ProjectUpdater
{
	public Update_PostTreatAnalyzeQAAnswer () {}

	private List<string> compatibleVersions = new List<string>{"1.3.4 (2017.09.27)"
		,"1.3.3 (2017.09.20)"
		,"1.3.2 (2017.08.24)"
		,"1.3.1"
		,"1.3"};

	public bool validToApply(Project p)
	{
		if(compatibleVersions.Contains(p.version)){
			return true;
		}
		Debug.Log("project version: "+ p.version +" does not meet criteria for fixing");
		return false;
	}

	public void applyUpdate(Project p)
	{
		
		Module caseModule = p.getModuleByName("Case_SynapticTransmission");
		Case_v3 c = caseModule.ModuleModel as Case_v3;
		
		PageFileInfo pageFile = c.AllPageFiles.Find(
			x => x.UID == "96a303be");
		
		
		// A page still loaded from resources has no saved copy to correct, and any mode other than
		// these two is left alone as well.
		if(pageFile.DeserializeMode == cauSerializer.DeserializeMode.FromResources)
		{
			Debug.Log("No need to patch Analyze page. It has not been opened yet and will load correctly");
			return;
		}
		else if(pageFile.DeserializeMode == cauSerializer.DeserializeMode.FromFile)
		{
			Page analyzedPage = cauSerializer.deserialize<Page>(pageFile.DeserializeMode
			                                                    , UnityPaths.Join(pageFile.DirectoryPath,pageFile.FilePath)
			                                                    );

			QuestionAnswerWidget_v2 widget
				= analyzedPage.getWidgetByUID("bf733934-9a7b-4981-8282-baa880d8fb29")
				as  QuestionAnswerWidget_v2;

			// Checking for the old value first means running the update again changes nothing and
			// only logs the current value.
			if(widget.data.answerMetricValues[5].str == ".:Multichoice.TopWindow:WhitePage:SynapseGroup:AnalyzeSynapsePanel:ContentWindow:NaRadioButtons:Cell(2,0):RadioButton3")
			{
				widget.data.answerMetricValues[5].str = ".:Multichoice.TopWindow:WhitePage:PostSynapticGroup:AnalyzeFrequencyPanel:ContentWindow:NaRadioButtons:Cell(2,0):RadioButton3";
				Debug.Log("corrected bf733934-9a7b-4981-8282-baa880d8fb29 answerMetricValue");

				XmlNode newPageSerial
					= cauSerializer.serialize(analyzedPage, typeof(Page));

				cauSerializer.writeToFile(newPageSerial,UnityPaths.Join(pageFile.DirectoryPath,pageFile.FilePath),true);
				Debug.Log("serialized file to: " + UnityPaths.Join(pageFile.DirectoryPath,pageFile.FilePath));

			}
			else
			{
				Debug.Log("96a303be widget: bf733934-9a7b-4981-8282-baa880d8fb29 is already fixed, see: " + widget.data.answerMetricValues[5].str);
			}
		}

	}
}
