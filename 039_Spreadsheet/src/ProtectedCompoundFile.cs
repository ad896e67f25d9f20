/*
 * Encrypts a package and writes it into a compound file along with a fixed set of directory
 * entries. WriteEncryptedFile reads the whole input stream into memory and has OfficeEncryption
 * produce the encrypted package. It then adds each stream or storage entry to the directory tree
 * with a red or black color and numeric child and sibling links. Finally it points the root entry
 * at one of them and saves to OutputStream.
 */
using System.IO;
using Bytescout.MSCompoundFile;

class ProtectedCompoundFile : Bytescout.MSCompoundFile.CompoundFile
{
    public ProtectedCompoundFile(Stream stream, bool createNew)
    :base(stream, createNew)
    {

    }

    internal void WriteEncryptedFile(Stream stream, string path, AgileEncryptionInfo2 key)
    {
        byte[] buf = new byte[stream.Length];
        stream.Seek(0, SeekOrigin.Begin);
        // The stream is read from its start, and its length is cast to int, so it must fit in that
        // range.
        stream.Read(buf, 0, (int)stream.Length);

        EncryptedPackage2 package;

        OfficeEncryption.EncryptPackage(buf, path, ref key, out package);

        //RAW encrypted file contents stream
        if (this.EntryTree == null)
        {
            // A new tree is created only when the base class has none; otherwise the entries are
            // added to the existing tree.
            this.EntryTree = new DirectoryTree();
        }

        int newid;
        // Children and siblings below are set with literal entry numbers of the same kind that
        // AddEntry returns. Adding, removing or reordering these calls changes which entries those
        // links point to.
        newid = this.EntryTree.AddEntry(package, CompoundFile.StreamId.AESEncryptedPackage, 
            ObjectKind.Stream);
        // The colors are those of the red-black tree that compound-file directories use to order
        // sibling entries.
        this.EntryTree.Entries[newid].Color = ColorKind.Red;

        newid = this.EntryTree.AddEntry(null, CompoundFile.StreamId.AESEncryptedPackageInfo, 
            ObjectKind.Storage);
        this.EntryTree.Entries[newid].Color = ColorKind.Red;
        // Storage entries are added with null content, and the streams they contain are reached
        // through Child.
        this.EntryTree.Entries[newid].Child = 4;

        newid = this.EntryTree.AddEntry(new NamedHeaderStream(), CompoundFile.StreamId.UserOrganisation, 
            ObjectKind.Stream);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;


        newid = this.EntryTree.AddEntry(new EntryTableStream(), CompoundFile.StreamId.UserProfiles, 
            ObjectKind.Stream);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;
        this.EntryTree.Entries[newid].LeftSibling = 3; //Left
        this.EntryTree.Entries[newid].RightSibling = 5; //Right


        newid = this.EntryTree.AddEntry(null, CompoundFile.StreamId.DocumentSummmaryInformation, 
            ObjectKind.Storage);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;
        this.EntryTree.Entries[newid].RightSibling = 7; //Right
        this.EntryTree.Entries[newid].Child = 6;

        newid = this.EntryTree.AddEntry(new StringTableStream(), CompoundFile.StreamId.UserElements, 
            ObjectKind.Stream);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;


        newid = this.EntryTree.AddEntry(null, CompoundFile.StreamId.SummaryInformation, 
            ObjectKind.Storage);
        this.EntryTree.Entries[newid].Color = ColorKind.Red;
        this.EntryTree.Entries[newid].Child = 8;

        newid = this.EntryTree.AddEntry(null, CompoundFile.StreamId.UserElementsRef, 
            ObjectKind.Storage);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;
        this.EntryTree.Entries[newid].Child = 9;

        newid = this.EntryTree.AddEntry(new InfoStream(), CompoundFile.StreamId.DataSpaceInfo, 
            ObjectKind.Stream);
        this.EntryTree.Entries[newid].Color = ColorKind.Black;

        newid = this.EntryTree.AddEntry(key, CompoundFile.StreamId.EncryptionInfo, 
            ObjectKind.Stream);
        this.EntryTree.Entries[newid].LeftSibling = 2; //Left
        this.EntryTree.Entries[newid].RightSibling = 1; //Right

        this.EntryTree.Entries[newid].Color = ColorKind.Black;


        //rootEntry set child
        this.EntryTree.RootEntry.Child = 10;
        this.Save(this.OutputStream);
    }
}
