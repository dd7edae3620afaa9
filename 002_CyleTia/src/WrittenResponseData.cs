using CyleTia;

/// <summary>
/// Written-response data kept in a module's Data list, with all fields inherited.
/// </summary>
public class WrittenResponseData : WrittenResponseModuleData
{
}
