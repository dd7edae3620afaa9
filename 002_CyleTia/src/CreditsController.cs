/*
 * Credits page model whose start only turns on the page background.
 */
using System.Xml.Serialization;
using Castle;
using CyleTia;
using Castle.Generics;
using UnityEngine;


public class CreditsController : PageUIModel
{
    /// <summary>
    /// Handlers of submitButtonEvent receive the credits controller itself as the sender.
    /// </summary>
    public delegate void CreditsController_ButtonEvent( CreditsController sender );

    public event CreditsController_ButtonEvent submitButtonEvent;

    // UI
    //
    // main submit button
    cuiButton check;

    // response vicinity
    cuiWindow response;

    // icon center stage
    cuiWindow image;

    cuiWindow future;
    
    dtTextInterface grade;

    cuiRadioButtonTable choices;

    public CreditsController()
    {
    }

    public override void start()
    {
        showBackground = true;
    }

}
