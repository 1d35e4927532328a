using System;

namespace tClilocEditor
{

	/// <summary>
	/// The flag byte of each record of a cliloc table. An entry as the client ships it has 0.
	/// </summary>
	public enum ClilocFlag : byte
	{
		Custom = 1,
		Modified = 2
	}

}
