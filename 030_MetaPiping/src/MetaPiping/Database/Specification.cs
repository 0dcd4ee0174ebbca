using System.Security.Cryptography;

namespace MetaPiping.Database
{
	/// <summary>
	/// Class to provide the spec data access
	/// </summary>
	internal partial class Specification
	{
	}
}
