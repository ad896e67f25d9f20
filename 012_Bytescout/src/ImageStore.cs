/// <summary>
/// Keeps images in an ArrayList and hands out positions, reusing the position of an image already
/// stored.
/// </summary>
class ImageStore
{ // Class ice.ImageCollection
    // Instance fields
    private System.Collections.ArrayList images = new System.Collections.ArrayList();

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public System.Drawing.Image this[int index]
    { // ice.ImageCollection.Item
        get { return (System.Drawing.Image) images[index]; }
    } // ice.ImageCollection.Item

    //Properties
    public int Count
    { // ice.ImageCollection.Count
        get { return images.Count; }
    } // ice.ImageCollection.Count

    // Methods
    public int GetOrAdd(System.Drawing.Image image)
    { // ice.ImageCollection.AddFast
        int r = IndexOf(image);
        if( r == -1 )
            r = images.Add(image);

        return r;
    } // ice.ImageCollection.AddFast
      public int IndexOf(System.Drawing.Image image)
      { // ice.ImageCollection.IndexOf
          // Linear scan from the start, so the first stored image whose GetHashCode equals the
          // input's wins; Equals is never called, and the cost grows with Count.
          for (int i = 0; i < images.Count; i++)
          {
              int imageHash = ((System.Drawing.Image)images[i]).GetHashCode();
              int inputImageHash = image.GetHashCode();

              if (imageHash == inputImageHash)
              {
                  return i;
              }
          }
          return -1;
      } // ice.ImageCollection.IndexOf
} // Class ice.ImageCollection
