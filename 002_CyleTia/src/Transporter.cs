/*
 * Plain data holder for a transporter's type as a name and as an enum.
 */
using UnityEngine;

public class Transporter : MonoBehaviour {
    public string type;
    public TransporterFactory.Transporters typeEnum;
}
