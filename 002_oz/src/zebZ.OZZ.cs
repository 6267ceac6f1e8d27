using System.IO;

/// <summary>
/// Builder of an OZZ document (forms, data, modifications and parameters in one file).
/// </summary>
internal interface zebZ
{
	void SetInput(MemoryStream form, MemoryStream data);

	void SetModification(MemoryStream mod);

	void SetParameter(MemoryStream parameter);

	bool Save(Stream output, string password);
}
