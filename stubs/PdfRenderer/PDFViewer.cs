// Stand-in for Paroxe PdfRenderer: opens a PDF file and reports its page count; pages are not rendered.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
	public class PDFDocument
	{
		public string FilePath { get; }
		public int PageCount { get; }
		public bool IsValid => PageCount > 0;
		public PDFDocument(string path)
		{
			FilePath = path;
			string text = File.Exists(path) ? File.ReadAllText(path, System.Text.Encoding.Latin1) : "";
			PageCount = Regex.Matches(text, @"/Type\s*/Page(?!s)").Count;
		}
	}

	public class PDFViewer : MonoBehaviour
	{
		public delegate void DocumentLoadedEventHandler(PDFViewer sender, PDFDocument document);
		public event DocumentLoadedEventHandler OnDocumentLoaded;
		public PDFDocument Document { get; private set; }

		public void LoadDocumentFromFile(string filePath, int pageIndex = 0) { LoadDocumentFromFile(filePath, "", pageIndex); }

		public void LoadDocumentFromFile(string filePath, string password, int pageIndex = 0)
		{
			// The password and pageIndex are ignored here and no page is displayed, while
			// PdfRenderer uses the password to open the file and shows the requested page.
			Document = new PDFDocument(filePath);
			if (!Document.IsValid)
			{
				Debug.LogWarning("PDFViewer: cannot open " + filePath);
				return;
			}
			Debug.Log($"PDFViewer: {filePath} ({Document.PageCount} pages)");
			OnDocumentLoaded?.Invoke(this, Document);
		}
	}
}
