/*
 * Unit tests of BarcodeModel, FaceModel and FeaturesModel: creating them, drawing or plotting
 * their results into textures, and saving, loading and reading them, including rejected inputs.
 * Every file goes into a temporary folder. xUnit builds a new instance for each test, so each test
 * gets its own folder, and Dispose deletes it recursively.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Veldanix.Arcolib;
using Xunit;

public class ModelTests : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("arcolib-").FullName;

    public void Dispose() { Directory.Delete(folder, true); }

    string TempFile(string name) { return Path.Combine(folder, name); }

    [Fact]
    public void BarcodeIsDrawnAndSavedAsPng()
    {
        BarcodeModel barcode = new BarcodeModel();
        string png = TempFile("barcode.png");
        // Saving before any Create fails.
        Assert.False(barcode.Save(png));

        // A 99-pixel barcode is a 99 x 99 RGB24 image whose bytes are only 255 and 0, and both
        // values occur.
        barcode.Create("https://veldanix.example/arco", 99);
        Texture2D image = barcode.GetImage();
        Assert.Equal((99, 99, TextureFormat.RGB24), (image.width, image.height, image.format));
        byte[] pixels = image.GetRawTextureData();
        Assert.Equal(new byte[] { 255, 0 }, pixels.Distinct().OrderDescending());
        // A .jpg path is refused. A PNG save reloads with the same bytes.
        Assert.False(barcode.Save(TempFile("barcode.jpg")));
        Assert.True(barcode.Save(png));
        Texture2D saved = ImageUtils.LoadImage(png);
        Assert.Equal(pixels, saved.GetRawTextureData());

        // A numeric id with colouring has white in the same places as the plain version but adds
        // other byte values. A different id, 43, draws a different image.
        barcode.Create(42, 50, false);
        byte[] plain = barcode.GetImage().GetRawTextureData();
        barcode.Create(42, 50, true);
        byte[] coloured = barcode.GetImage().GetRawTextureData();
        Assert.Equal(plain.Select(b => b == 255), coloured.Select(b => b == 255));
        Assert.Contains(coloured, b => b != 0 && b != 255);
        barcode.Create(43, 50, false);
        Assert.NotEqual(plain, barcode.GetImage().GetRawTextureData());
    }

    [Fact]
    public void FaceModelAcceptsOnlyTaggedData()
    {
        // Load fails on a missing file, accepts a file starting with "ARCOFACE" and refuses
        // "ARCOFAKE". Read refuses null and assets not starting with that tag.
        FaceModel face = new FaceModel();
        string file = TempFile("face.bin");
        Assert.False(face.Load(file));
        File.WriteAllText(file, "ARCOFACE v1");
        Assert.True(face.Load(file));
        File.WriteAllText(file, "ARCOFAKE v1");
        Assert.False(face.Load(file));
        Assert.False(face.Read(null));
        Assert.True(face.Read(new TextAsset(System.Text.Encoding.ASCII.GetBytes("ARCOFACE\0"))));
        Assert.False(face.Read(new TextAsset(System.Text.Encoding.ASCII.GetBytes("FACE\0"))));
    }

    /// <summary>
    /// Plots a model's key points onto a fresh black RGB24 texture of the given size.
    /// </summary>
    static Texture2D Plotted(FeaturesModel model, int width, int height)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        model.PlotKeyPoints(texture);
        return texture;
    }

    [Fact]
    public void FeaturesModelFindsCornersOnlyWhereAsked()
    {
        FeaturesModel fromFile = new FeaturesModel();
        // Creating from the path and from the loaded texture gives the same quality level.
        fromFile.Create("data/shapes.png");
        Assert.True(fromFile.qualityLevel > 0);

        Texture2D picture = ImageUtils.LoadImage("data/shapes.png");
        FeaturesModel fromTexture = new FeaturesModel();
        fromTexture.Create(picture);
        Assert.Equal(fromFile.qualityLevel, fromTexture.qualityLevel);

        // a square's four corners are marked, the flat inside and the flat background are not
        byte[] marks = Plotted(fromTexture, 48, 32).GetRawTextureData();
        // A point counts as marked when its red byte is 255. The stride is 48 pixels of 3 bytes.
        Func<int, int, bool> marked = (x, y) => marks[(y * 48 + x) * 3] == 255;
        Assert.True(marked(6, 5) && marked(19, 17));
        Assert.False(marked(13, 11) || marked(45, 2));

        // only the right half: the left square is left out
        FeaturesModel right = new FeaturesModel();
        // The rect covers columns 24 to 47. The quality is above 0 but lower than for the whole
        // picture.
        right.Create(picture, new Rect(24, 0, 24, 32));
        Assert.True(right.qualityLevel > 0 && right.qualityLevel < fromTexture.qualityLevel);
        byte[] rightMarks = Plotted(right, 48, 32).GetRawTextureData();
        // Checks columns 0 to 22 of all 32 rows, with i / 23 as the row and i % 23 as the column.
        // For example, i = 47 is row 2, column 1.
        Assert.DoesNotContain(Enumerable.Range(0, 32 * 23), i => rightMarks[((i / 23) * 48 + i % 23) * 3] == 255);

        FeaturesModel flat = new FeaturesModel();
        // A blank texture gives quality 0. An Alpha8 texture throws InvalidOperationException.
        // enabled starts true and can be set.
        flat.Create(new Texture2D(40, 30, TextureFormat.RGB24, false));
        Assert.Equal(0, flat.qualityLevel);
        Assert.Throws<InvalidOperationException>(() => flat.Create(new Texture2D(8, 8, TextureFormat.Alpha8, false)));
        Assert.True(flat.enabled);
        flat.enabled = false;
        Assert.False(flat.enabled);
    }

    [Fact]
    public void FeaturesModelSavesLoadsAndReads()
    {
        FeaturesModel model = new FeaturesModel();
        model.Create("data/shapes.png");
        string file = TempFile("model.features");
        Assert.True(model.Save(file));

        FeaturesModel loaded = new FeaturesModel();
        Assert.True(loaded.Load(file));
        FeaturesModel read = new FeaturesModel();
        Assert.True(read.Read(new TextAsset(File.ReadAllBytes(file))));
        // The 96 x 64 target is larger than the picture. The created, loaded and read models must
        // plot identical bytes.
        byte[] expected = Plotted(model, 96, 64).GetRawTextureData();
        Assert.Equal(expected, Plotted(loaded, 96, 64).GetRawTextureData());
        Assert.Equal(expected, Plotted(read, 96, 64).GetRawTextureData());
        Assert.Equal(model.qualityLevel, read.qualityLevel);

        Assert.False(loaded.Load(TempFile("missing.features")));
        Assert.False(loaded.Load("data/shapes.png"));
        // Dropping the file's last 4 bytes makes Load fail, and PNG bytes are refused by both Load
        // and Read.
        File.WriteAllBytes(file, File.ReadAllBytes(file).SkipLast(4).ToArray());
        Assert.False(loaded.Load(file));
        Assert.False(read.Read(new TextAsset(File.ReadAllBytes("data/shapes.png"))));
    }
}
