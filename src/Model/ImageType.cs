namespace App.Symbols.Model
{
    /// <summary>
    /// Named as the media subtype, since BuildImageDataUri writes "data:image/" and the name.
    /// </summary>
    internal enum ImageType
    {
        png,
        jpeg
    }
}
