/*
 * Holds a plugin file's name, type, size and two MD5 strings.
 */
namespace IxbeMex.Helpers
{
	public struct plugin_file
	{
		public string name;
		public string origmd5;
		public string newmd5;
		public string type;
		public long size;
	}
}
