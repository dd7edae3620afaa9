/*
 * Makes a game object clickable: a click broadcasts its Message on a static event shared by all
 * instances, and any message without "glossary" makes each listening instance remove its collider
 * and itself.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Castle.Generics;

public class SimClickable : MonoBehaviour
{
	public static ObservableEvent<String> OnSimActionEvent = new ObservableEvent<String>();

	public String Message;

	void Awake()
	{
		gameObject.AddComponent<BoxCollider>();
		OnSimActionEvent += HandleonSimAction;
	}

	void HandleonSimAction (string message)
	{
		if (!message.Contains("glossary")) 
		{
			RemoveComponent();
		}
	}

	public void RemoveComponent()
	{
		// Unity's overloaded null check skips a component already destroyed.
		if(this != null) 
		{
			DestroyImmediate(GetComponent<Collider>());
			OnSimActionEvent -= HandleonSimAction;
			DestroyImmediate(this);
		}
	}

	void OnMouseUpAsButton()
	{
		OnSimActionEvent.fire(Message);
	}
}
