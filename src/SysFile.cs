// Reader of the bundled data files.
public class SysFile {
	// Returns the file's bytes, or len 0 when it is absent.
	public byte[] fread_buff(string name, out int len) {
		throw new System.NotImplementedException();
	}
}
