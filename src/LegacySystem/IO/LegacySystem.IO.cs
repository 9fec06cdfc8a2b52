using System.IO;

namespace LegacySystem.IO
{	
	///<summary>
	///This is a class for performing basic file manipulation functions.
	///</summary>
    public class File
	{
  }
}
