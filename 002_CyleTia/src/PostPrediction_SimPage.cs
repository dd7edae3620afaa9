/*
 * Base for simulation pages that grade an earlier prediction: it adds one event for a correct
 * prediction and one for an incorrect one, both excluded from XML serialization.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

public class PostPrediction_SimPage : SimPage {

	[XmlIgnore]
	public ObservableEvent<PostPrediction_SimPage> OnCorrectPrediction = new ObservableEvent<PostPrediction_SimPage>();
	[XmlIgnore]
	public ObservableEvent<PostPrediction_SimPage> OnIncorrectPrediction = new ObservableEvent<PostPrediction_SimPage>();

	public PostPrediction_SimPage () { }

	public PostPrediction_SimPage (string resourcePath) : base(resourcePath) { }

}
