// Stand-in for the native share sheet plugin (NativeShare, not rebuilt): Share shows what would be shared as a
// "[share]" line.
using System;
using System.Collections.Generic;

public class NativeShare
{
    private readonly List<string> files = new List<string>();
    private string text = "";

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath)) files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text ?? "";
        return this;
    }

    public void Share()
    {
        string line = "[share] " + text;
        if (files.Count > 0) line += " (file: " + string.Join(", ", files) + ")";
        Console.WriteLine(line);
    }
}
