using Castle;

/// <summary>
/// A measurement pop-up of the data-collection sim: started on the HUD's window, it reports the
/// measurement button pressed and reads from the sim's measurement pool.
/// </summary>
public interface DataCollectionPopUpInterface
{
	event Defines.OnButtonEvent onTakeMeasurement;
	void start(cuiWindow TopWindow);
	DataCollectionSimController.measType MeasurementPool { get; set; }
}
