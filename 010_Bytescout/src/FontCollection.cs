/*
 * Stores font faces in the order they are added and maps each caller-chosen integer id to the list
 * position its face received, so a face can be looked up by id. ReleaseFonts disposes every stored
 * face and then empties both the list and the id map.
 */
using System.Collections;
using SharpFont;

internal class FontCollection : ArrayList
{
    // Methods
    public FontCollection()
        : base()
    {
        this.FontIndexById = new Hashtable();
        this.released = false;
        return;
    }

    public int Add(int id, Face ftwrapper)
    {
        // The index is recorded before the append because base.Count at that moment is the
        // position the face will take. A duplicate id makes Hashtable.Add throw before the face is
        // appended, so the list and map stay in step.
        this.FontIndexById.Add(id, base.Count);
        return base.Add(ftwrapper);
    }

    public Face GetFont(int id)
    {
        if (!this.ContainsFontId(id))
        {
            return null;
        }
        return (Face)this[((int)this.FontIndexById[id])];
    }

    public bool ContainsFontId(int id)
    {
        return this.FontIndexById.ContainsKey(id);
    }

    public void ReleaseFonts()
    {
        if (!this.released)
        {
            IEnumerator enumerator = this.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ((Face)enumerator.Current).Dispose();
            }
            if ((this.FontIndexById != null))
            {
                this.FontIndexById.Clear();
            }
            this.FontIndexById = null;
            this.Clear();
        }
        return;
    }


    // Fields
    public Hashtable FontIndexById = new Hashtable();
    private bool released = false;
}
