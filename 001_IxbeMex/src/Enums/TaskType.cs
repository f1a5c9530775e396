/*
 * Lists the kinds of patch task, each with an explicit number: file and folder operations take 0
 * to 8, typed binary writes 10 to 22, then unzip, wait, search and size tasks, with unknown at 99.
 */
namespace IxbeMex.Enums
{
	/// <summary>
	/// Enum n?zuj?c? se r?zn? typy ?kol? pro patchov?n?
	/// </summary>
	public enum TaskType
	{
		run_file =0,
		move_file = 1,
		delete_file = 2,
		copy_file = 3,
		new_file =4,
		move_folder  =5,
		delete_folder = 6,
		copy_folder = 7,
		new_folder =8,

		write_binary_bytes =10,
		write_binary_uint16=11,
		write_binary_uint32=12,
		write_binary_uint64=13,
		write_binary_uint56=14,
		write_binary_string=15,
		write_binary_uint8=16,
		write_binary_wstring=17,
		write_binary_int16=18,
		write_binary_int32 = 19,
		write_binary_int64 = 20,
		write_binary_int56 = 21,
		write_binary_int8 = 22,
		decopress_file_zip = 23,
		wait_task = 25,
		wait_proccess_finnish = 26,
		search_binary = 27,
		size_file = 28,
		unknown =99

	}
}
