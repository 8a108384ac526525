using UnityEngine;

// Reader of the bundled data files (Resources).
public class SysFile {
	// Returns the file's bytes, or len 0 when it is absent.
	public byte[] fread_buff(string name, out int len) {
		TextAsset data = Resources.Load(name) as TextAsset;
		if (data == null) {
			len = 0;
			return new byte[0];
		}
		len = data.bytes.Length;
		return data.bytes;
	}
}
