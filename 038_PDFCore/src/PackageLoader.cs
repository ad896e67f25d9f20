/// <summary>
/// Reads the archive file at the given path with the password as soon as it is constructed, chooses
/// one alias from the parser, and exposes that alias's root node and the items taken from its
/// records.
/// </summary>
internal class PackageLoader {
	private string path;
	private string password;
	private ArchiveNode root;
	private ArchiveItem[] items;
	public ArchiveNode Root {
		get {
			return root;
		}
	}
	public ArchiveItem[] Items {
		get {
			return items;
		}
	}
	public PackageLoader(string path, string password) {
		this.path = path;
		this.password = password;
		Load();
	}
	private void Load() {
		ArchiveParser parser = new ArchiveParser(new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read), password.ToCharArray());
		string alias = null;
		// Stops at the first candidate for which vmc is true. If none passes, the last candidate
		// stays selected, and with no candidates the alias remains null.
		foreach (string candidate in parser.atno) {
			alias = candidate;
			if (parser.vmc(alias)) {
				break;
			}
		}
		root = parser.vma(alias).Key;
		ArchiveRecord[] records = parser.vmi(alias);
		items = new ArchiveItem[records.Length];
		for (int i = 0; i < records.Length; i++) {
			items[i] = records[i].atnu;
		}
	}
}
