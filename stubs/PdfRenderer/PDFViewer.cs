// Stand-in for the PDF renderer plug-in (Paroxe.PdfRenderer): PDFViewer keeps the loaded document and the current page
// (nothing is drawn); PDFDocument counts the pages of the file by reading its page objects.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
	public class PDFViewer : MonoBehaviour
	{
		PDFDocument _document;
		int _currentPageIndex;

		public PDFDocument Document { get { return _document; } }

		// a viewer that stands for a prefab's sits in a panel of its own, which the scripts show and hide
		void Awake()
		{
			if (gameObject.m_placeholder && transform.parent != null && transform.parent.name != name + "Panel")
				transform.SetParent(Placeholders.MakeChild(name + "Panel", transform.parent.gameObject, gameObject.m_placeholderDepth, transform is RectTransform).transform, false);
		}

		public int CurrentPageIndex
		{
			get { return _currentPageIndex; }
			set { GoToPage(value); }
		}

		// Loads <StreamingAssets>/<folder>/<fileName>; on failure Document is null.
		public void LoadDocumentFromStreamingAssets(string folder, string fileName, int pageIndex = 0)
		{
			string path = Path.Combine(Application.streamingAssetsPath, folder ?? "", fileName ?? "");
			_document = PDFDocument.Open(path);
			_currentPageIndex = 0;
			if (_document == null)
			{
				Debug.LogError("PDFViewer: cannot load " + path);
				return;
			}
			GoToPage(pageIndex);
		}

		public void GoToPage(int pageIndex)
		{
			if (_document == null) return;
			_currentPageIndex = Mathf.Clamp(pageIndex, 0, Math.Max(0, _document.GetPageCount() - 1));
		}

		internal override string DriverShow()
		{
			return _document == null ? "no document" : "page " + (_currentPageIndex + 1) + "/" + _document.GetPageCount();
		}
	}

	public class PDFDocument
	{
		readonly int _pageCount;

		PDFDocument(int pageCount)
		{
			_pageCount = pageCount;
		}

		public int GetPageCount()
		{
			return _pageCount;
		}

		internal static PDFDocument Open(string path)
		{
			if (!File.Exists(path)) return null;
			byte[] bytes = File.ReadAllBytes(path);
			string text = Encoding.Latin1.GetString(bytes);
			if (!text.StartsWith("%PDF")) return null;
			int pages = CountPages(text);
			if (pages == 0)
			{
				// Page objects packed in compressed object streams.
				foreach (Match m in Regex.Matches(text, @"stream\r?\n"))
				{
					int start = m.Index + m.Length;
					int end = text.IndexOf("endstream", start, StringComparison.Ordinal);
					if (end < 0) break;
					pages += CountPages(Inflate(bytes, start, end - start));
				}
			}
			return pages > 0 ? new PDFDocument(pages) : null;
		}

		static int CountPages(string text)
		{
			return string.IsNullOrEmpty(text) ? 0 : Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
		}

		static string Inflate(byte[] bytes, int offset, int length)
		{
			try
			{
				using (MemoryStream input = new MemoryStream(bytes, offset, length))
				using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
				using (MemoryStream output = new MemoryStream())
				{
					zlib.CopyTo(output);
					return Encoding.Latin1.GetString(output.ToArray());
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
