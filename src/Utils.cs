using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: paths, files and texts, sprites and line renderers, and the geometry of the
/// camera, rulers, edges and VR laser.
/// </summary>
public static class Utils
{
	/// <summary>
	/// File kinds the hosting page may be asked to pick.
	/// </summary>
	public enum BrowserFilterType
	{
		Media
	}

	#region Paths and files

	/// <summary>
	/// Folder of the local projects: the streaming assets on desktop, the persistent data on
	/// mobile (where the streaming assets are read-only). The folder is created when missing.
	/// </summary>
	public static string GetStreamingAssetPathForCurrentPlatform()
	{
		string path = Application.streamingAssetsPath;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			path = Application.persistentDataPath;
		try
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't create " + path + " : " + e.Message);
		}
		return path;
	}

	/// <summary>
	/// True when a file can be written into the local projects folder.
	/// </summary>
	public static bool HasWriteAccess()
	{
		string testFile = Path.Combine(GetStreamingAssetPathForCurrentPlatform(), ".writeaccess");
		try
		{
			File.WriteAllText(testFile, "ok");
			File.Delete(testFile);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static void SaveIOFileText(string path, string text)
	{
		string folder = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			Directory.CreateDirectory(folder);
		File.WriteAllText(path, text);
	}

	/// <summary>
	/// Address of a texture package on the download server, below the folder of the platform:
	/// e.g. "Textures/Standalone/MaterialTextures/Metal/steel.png".
	/// </summary>
	public static string ComposeTexturePathForCurrentPlatform(string textureName, string folderType)
	{
		string platform = "Standalone";
		if (Application.platform == RuntimePlatform.Android)
			platform = "Android";
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
			platform = "iOS";
		else if (Application.platform == RuntimePlatform.WebGLPlayer)
			platform = "WebGL";
		return "Textures/" + platform + "/" + folderType + "/" + textureName;
	}

	/// <summary>
	/// File name of a path, whatever its separators and however many dots it has.
	/// </summary>
	public static string FormatFileNameWithManyDot(string path)
	{
		if (string.IsNullOrEmpty(path))
			return string.Empty;
		string p = path.Replace('\\', '/');
		int slash = p.LastIndexOf('/');
		return slash >= 0 ? p.Substring(slash + 1) : p;
	}

	/// <summary>
	/// Extension with its dot, ignoring a numeric version suffix: "a.prt.3" gives ".prt".
	/// </summary>
	public static string GetExtensionFormFilePath(string path)
	{
		string[] parts = FormatFileNameWithManyDot(path).Split('.');
		for (int i = parts.Length - 1; i > 0; i--)
		{
			if (!IsNumber(parts[i]))
				return "." + parts[i];
		}
		return string.Empty;
	}

	static bool IsNumber(string s)
	{
		if (string.IsNullOrEmpty(s))
			return false;
		foreach (char c in s)
		{
			if (!char.IsDigit(c))
				return false;
		}
		return true;
	}

	static readonly Regex _creoIndex = new Regex(@"\.(prt|asm)\.(\d+)$", RegexOptions.IgnoreCase);

	/// <summary>
	/// Creo file name without its version number: "a.prt.3" gives "a.prt".
	/// </summary>
	public static string FormatIsCreoName(string fileName)
	{
		Match match = _creoIndex.Match(fileName ?? "");
		return match.Success ? fileName.Substring(0, match.Index) + "." + match.Groups[1].Value : fileName;
	}

	/// <summary>
	/// Creo extension without its version number: ".prt.3" gives ".prt".
	/// </summary>
	public static string FormatIsCreoExtensionWithIndex(string extension)
	{
		if (string.IsNullOrEmpty(extension))
			return string.Empty;
		return Regex.Replace(extension, @"(\.\d+)+$", "");
	}

	public static bool IsCreoNameWhithIndex(string path)
	{
		return _creoIndex.IsMatch(FormatFileNameWithManyDot(path));
	}

	/// <summary>
	/// Version number of a Creo file: "a.prt.3" gives 3, a name without one gives 0.
	/// </summary>
	public static int GetCreoExtensionIndex(string fileName)
	{
		Match match = _creoIndex.Match(FormatFileNameWithManyDot(fileName));
		int index;
		if (match.Success && int.TryParse(match.Groups[2].Value, out index))
			return index;
		return 0;
	}

	/// <summary>
	/// XML to object; null when the text does not parse.
	/// </summary>
	public static T Deserialize<T>(string xml) where T : class
	{
		if (string.IsNullOrEmpty(xml))
			return null;
		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(xml))
			{
				return serializer.Deserialize(reader) as T;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't read " + typeof(T).Name + " : " + e.Message);
			return null;
		}
	}

	#endregion

	#region Texts

	/// <summary>
	/// Removes what an XML reader refuses: the byte order mark and the control characters other
	/// than tab and line breaks.
	/// </summary>
	public static string GetCleanedSpecialCharacterString(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		StringBuilder builder = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (c == '\uFEFF' || c == '\uFFFE' || c == '\uFFFF')
				continue;
			if (c < 0x20 && c != '\t' && c != '\n' && c != '\r')
				continue;
			builder.Append(c);
		}
		return builder.ToString();
	}

	static readonly Regex _encodedCharacter = new Regex(@"\\u([0-9a-fA-F]{4})|&#x([0-9a-fA-F]+);|&#([0-9]+);");

	/// <summary>
	/// Writes back the characters a server sent encoded ("\u00e9", "&amp;#233;", "&amp;#xE9;"); the
	/// XML markup characters stay encoded so an XML text stays valid.
	/// </summary>
	public static string ReplaceAllSpecialCharcterEncodedInString(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		return _encodedCharacter.Replace(text, match =>
		{
			int code;
			if (match.Groups[1].Success)
				code = int.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
			else if (match.Groups[2].Success)
				code = int.Parse(match.Groups[2].Value, NumberStyles.HexNumber);
			else
				code = int.Parse(match.Groups[3].Value);
			if (code == '<' || code == '>' || code == '&' || code == '"' || code == '\'' || code < 0x20 || code > 0x10FFFF)
				return match.Value;
			return char.ConvertFromUtf32(code);
		});
	}

	/// <summary>
	/// HTML entities of a text: decoded (true) or encoded (false).
	/// </summary>
	public static string SpecialCaracterHandle(string text, bool decode)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		return decode ? WebUtility.HtmlDecode(text) : WebUtility.HtmlEncode(text);
	}

	/// <summary>
	/// Turns the link marked [link{id}]label[/link{id}] in a text into a clickable, coloured and
	/// underlined text link to url; a text without the mark is returned as is.
	/// </summary>
	public static string ReplaceLinkWithUrl(string text, string url, string linkId = "", string colorHex = "#0645AD")
	{
		if (string.IsNullOrEmpty(text))
			return text;
		string open = "[link" + linkId + "]";
		string close = "[/link" + linkId + "]";
		int start = text.IndexOf(open, StringComparison.Ordinal);
		while (start >= 0)
		{
			int end = text.IndexOf(close, start + open.Length, StringComparison.Ordinal);
			if (end < 0)
				break;
			string label = text.Substring(start + open.Length, end - start - open.Length);
			string link = "<link=\"" + url + "\"><color=" + colorHex + "><u>" + label + "</u></color></link>";
			text = text.Substring(0, start) + link + text.Substring(end + close.Length);
			start = text.IndexOf(open, start + link.Length, StringComparison.Ordinal);
		}
		return text;
	}

	static readonly Regex _url = new Regex(@"(?<![""=>])\b(https?://[^\s<>""]+)", RegexOptions.IgnoreCase);

	/// <summary>
	/// Makes every web address of a text (not already inside a link) a clickable underlined link.
	/// </summary>
	public static string ConverFindAndConvertStringToUrlInString(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		return _url.Replace(text, match => "<link=\"" + match.Value + "\"><u>" + match.Value + "</u></link>");
	}

	/// <summary>
	/// Float from a text written with a dot or a comma; 0 when it is not a number.
	/// </summary>
	public static float ParseFloat(string text)
	{
		float value;
		if (string.IsNullOrEmpty(text))
			return 0f;
		if (float.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			return value;
		return 0f;
	}

	static readonly byte[] _passwordKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("M3P|local stored password"));

	/// <summary>
	/// Encrypts a text for local storage (AES, random IV first, Base64).
	/// </summary>
	public static string Encrypt(string text)
	{
		if (text == null)
			text = string.Empty;
		using (Aes aes = Aes.Create())
		{
			aes.Key = _passwordKey;
			aes.GenerateIV();
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
				Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
				return Convert.ToBase64String(result);
			}
		}
	}

	/// <summary>
	/// Text encrypted by Encrypt; "" when it can't be decrypted.
	/// </summary>
	public static string Decrypt(string encrypted)
	{
		if (string.IsNullOrEmpty(encrypted))
			return string.Empty;
		try
		{
			byte[] data = Convert.FromBase64String(encrypted);
			using (Aes aes = Aes.Create())
			{
				aes.Key = _passwordKey;
				byte[] iv = new byte[aes.BlockSize / 8];
				if (data.Length <= iv.Length)
					return string.Empty;
				Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	#endregion

	#region Collections

	public static void Swap<T>(List<T> list, int indexA, int indexB)
	{
		if (list == null || indexA < 0 || indexB < 0 || indexA >= list.Count || indexB >= list.Count)
			return;
		T tmp = list[indexA];
		list[indexA] = list[indexB];
		list[indexB] = tmp;
	}

	public static float Median(List<float> values)
	{
		if (values == null || values.Count == 0)
			return 0f;
		List<float> sorted = new List<float>(values);
		sorted.Sort();
		int middle = sorted.Count / 2;
		if (sorted.Count % 2 == 0)
			return (sorted[middle - 1] + sorted[middle]) / 2f;
		return sorted[middle];
	}

	#endregion

	#region Unity objects

	/// <summary>
	/// Full name of the object in the model (its path below the scene objects root), the same as
	/// the recursive name of its Object3DElement.
	/// </summary>
	public static string GetRecursiveNamePath(GameObject go)
	{
		return ModelScene3D.CleanObjectName(ModelScene3D.GetRecursiveNamePath(go));
	}

	/// <summary>
	/// Bounds of the renderers of the object and its children; the object's position when it has
	/// none.
	/// </summary>
	public static Bounds GetBoundsForGameobjectAndItChildren(GameObject go)
	{
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
			return new Bounds(go.transform.position, Vector3.zero);
		Bounds bounds = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; i++)
			bounds.Encapsulate(renderers[i].bounds);
		return bounds;
	}

	public static void SetQualityByName(string qualityName)
	{
		string[] names = QualitySettings.names;
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == qualityName)
			{
				QualitySettings.SetQualityLevel(i, true);
				return;
			}
		}
		Debug.LogWarning("Quality level not found " + qualityName);
	}

	/// <summary>
	/// Perceived brightness of a colour, 0 (black) to 1 (white).
	/// </summary>
	public static float GetColorBrigthness(Color color)
	{
		return 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
	}

	public static Sprite CreateSpriteFromTexture2D(Texture2D texture)
	{
		if (texture == null)
			return null;
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	public static void CreateAndSetSpriteFromTexture2DToImage(Texture2D texture, Image image)
	{
		if (texture == null || image == null)
			return;
		image.sprite = CreateSpriteFromTexture2D(texture);
	}

	/// <summary>
	/// New child object holding a two-point line renderer of that material and colour.
	/// </summary>
	public static LineRenderer CreateLineRenderer(Transform parent, Material material, string name, Color color, LineAlignment alignment)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		LineRenderer line = go.AddComponent<LineRenderer>();
		line.material = material;
		line.startColor = color;
		line.endColor = color;
		line.alignment = alignment;
		line.useWorldSpace = true;
		line.positionCount = 2;
		return line;
	}

	public static void UpdateLineRendererAlphaColor(LineRenderer line, float alpha)
	{
		if (line == null)
			return;
		Color start = line.startColor;
		Color end = line.endColor;
		start.a = alpha;
		end.a = alpha;
		line.startColor = start;
		line.endColor = end;
	}

	#endregion

	#region Input

	/// <summary>
	/// Number of fingers on the screen, or 1 while the left mouse button is held, else 0.
	/// </summary>
	public static int MouseLeftButtonOrScreenTouchNb()
	{
		if (Input.touchCount > 0)
			return Input.touchCount;
		return Input.GetMouseButton(0) ? 1 : 0;
	}

	/// <summary>
	/// Position of that finger, or of the mouse when no finger is on the screen.
	/// </summary>
	public static Vector2 MouseOrScreenTouchPosition(int index)
	{
		if (Input.touchCount > index)
			return Input.GetTouch(index).position;
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	#endregion

	#region Geometry

	/// <summary>
	/// Camera angles of a view direction (from the camera to its target): azimut and elevation in
	/// degrees, zoom is the distance.
	/// </summary>
	public static void CalcAnglesFromViewDir(Vector3 viewDir, out float azimut, out float elevation, out float zoom)
	{
		zoom = viewDir.magnitude;
		azimut = Mathf.Atan2(viewDir.x, viewDir.z) * Mathf.Rad2Deg;
		elevation = Mathf.Atan2(-viewDir.y, Mathf.Sqrt(viewDir.x * viewDir.x + viewDir.z * viewDir.z)) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Length of an arc of that angle (radians) between two radiuses.
	/// </summary>
	public static float AproxArcLength(float angle, float radius1, float radius2)
	{
		return Mathf.Abs(angle) * (radius1 + radius2) / 2f;
	}

	/// <summary>
	/// Place of value between a (0) and b (1) along a to b.
	/// </summary>
	public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
	{
		Vector3 ab = b - a;
		float sqr = Vector3.Dot(ab, ab);
		if (sqr == 0f)
			return 0f;
		return Vector3.Dot(value - a, ab) / sqr;
	}

	/// <summary>
	/// Each coordinate rounded to a multiple of precision.
	/// </summary>
	public static Vector3 RoundVector3(this Vector3 vector, double precision = 0.00001)
	{
		if (precision <= 0)
			return vector;
		return new Vector3(
			(float)(Math.Round(vector.x / precision) * precision),
			(float)(Math.Round(vector.y / precision) * precision),
			(float)(Math.Round(vector.z / precision) * precision));
	}

	/// <summary>
	/// Signed angle in degrees from one 2D direction to another (-180..180, counter-clockwise
	/// positive).
	/// </summary>
	public static float Angle(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg;
	}

	public static float AngleBetweenVector3(Vector3 from, Vector3 to)
	{
		return Vector3.Angle(from, to);
	}

	/// <summary>
	/// Signed angle in degrees from v1 to v2 around the normal (-180..180).
	/// </summary>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 normal)
	{
		return Mathf.Atan2(Vector3.Dot(normal, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Angle in degrees from v1 to v2 turning around the normal, 0 to 360.
	/// </summary>
	public static float SignedAngleBetweenVector3(Vector3 v1, Vector3 v2, Vector3 normal)
	{
		float angle = AngleSigned(v1, v2, normal);
		if (angle < 0f)
			angle += 360f;
		return angle;
	}

	public static Vector3 NormaltoPlaneFrom3Points(Vector3 a, Vector3 b, Vector3 c)
	{
		return Vector3.Cross(b - a, c - a).normalized;
	}

	/// <summary>
	/// Point of the circle of centre and radius, at that angle (degrees) in the plane of the two
	/// first axes of the orientation matrix.
	/// </summary>
	public static Vector3 MoveToAngleWithDirection(Vector3 center, float angle, float radius, Matrix4x4 orientation)
	{
		float rad = angle * Mathf.Deg2Rad;
		return center + orientation.MultiplyVector(new Vector3(Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius, 0f));
	}

	/// <summary>
	/// Point of the ellipse of centre and radiuses (first axis, second axis), at that angle
	/// (degrees) in the plane of the two first axes of the orientation matrix.
	/// </summary>
	public static Vector3 MoveToAngleWithDirectionRadiusMinMax(Vector3 center, float angle, IList<float> radiuses, Matrix4x4 orientation)
	{
		float rad = angle * Mathf.Deg2Rad;
		float r1 = radiuses != null && radiuses.Count > 0 ? radiuses[0] : 0f;
		float r2 = radiuses != null && radiuses.Count > 1 ? radiuses[1] : r1;
		return center + orientation.MultiplyVector(new Vector3(Mathf.Cos(rad) * r1, Mathf.Sin(rad) * r2, 0f));
	}

	public static bool IsSamePoint(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(a, b) < 0.001f;
	}

	/// <summary>
	/// Centre of the circle through three points; null when they are on one line.
	/// </summary>
	public static Vector3? GetCenterOfCercleByThreePoints(Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 ab = b - a;
		Vector3 ac = c - a;
		Vector3 normal = Vector3.Cross(ab, ac);
		float denominator = 2f * Vector3.Dot(normal, normal);
		if (denominator < 1e-12f)
			return null;
		Vector3 toCenter = (Vector3.Cross(normal, ab) * ac.sqrMagnitude + Vector3.Cross(ac, normal) * ab.sqrMagnitude) / denominator;
		return a + toCenter;
	}

	/// <summary>
	/// Closest points of two lines (point and direction each); false when they are parallel.
	/// </summary>
	public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		closestPointLine1 = Vector3.zero;
		closestPointLine2 = Vector3.zero;

		float a = Vector3.Dot(lineVec1, lineVec1);
		float b = Vector3.Dot(lineVec1, lineVec2);
		float e = Vector3.Dot(lineVec2, lineVec2);
		float d = a * e - b * b;
		if (Mathf.Abs(d) < 1e-12f)
			return false;

		Vector3 r = linePoint1 - linePoint2;
		float c = Vector3.Dot(lineVec1, r);
		float f = Vector3.Dot(lineVec2, r);
		float s = (b * f - c * e) / d;
		float t = (a * f - c * b) / d;

		closestPointLine1 = linePoint1 + lineVec1 * s;
		closestPointLine2 = linePoint2 + lineVec2 * t;
		return true;
	}

	/// <summary>
	/// Point of the segment a-b closest to point.
	/// </summary>
	public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
	{
		Vector3 segment = linePoint2 - linePoint1;
		float sqr = Vector3.Dot(segment, segment);
		if (sqr == 0f)
			return linePoint1;
		float t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, segment) / sqr);
		return linePoint1 + segment * t;
	}

	/// <summary>
	/// Point of the line through a and b closest to point.
	/// </summary>
	public static Vector3 ProjectPointOnSegment(Vector3 point, Vector3 a, Vector3 b)
	{
		Vector3 direction = b - a;
		float sqr = Vector3.Dot(direction, direction);
		if (sqr == 0f)
			return a;
		return a + direction * (Vector3.Dot(point - a, direction) / sqr);
	}

	public static Vector3 ProjectVectorOntoPlane(Vector3 planeNormal, Vector3 vector)
	{
		Vector3 n = planeNormal.normalized;
		return vector - n * Vector3.Dot(vector, n);
	}

	public static Vector3 ParabolicCurve(Vector3 p0, Vector3 v0, Vector3 acceleration, float t)
	{
		return p0 + v0 * t + 0.5f * t * t * acceleration;
	}

	public static Vector3 ParabolicCurveDeriv(Vector3 v0, Vector3 acceleration, float t)
	{
		return v0 + acceleration * t;
	}

	public static Vector3 ClosestPoints(Vector3 point, List<Vector3> points)
	{
		int index = ClosestPointsIndex(point, points);
		return index >= 0 ? points[index] : point;
	}

	public static int ClosestPointsIndex(Vector3 point, List<Vector3> points)
	{
		int best = -1;
		float bestDistance = float.MaxValue;
		if (points == null)
			return best;
		for (int i = 0; i < points.Count; i++)
		{
			float distance = (points[i] - point).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = i;
			}
		}
		return best;
	}

	/// <summary>
	/// Distance from the main camera; 1 when there is no camera.
	/// </summary>
	public static float GetDistanceFromCamera(Vector3 position)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return 1f;
		return Vector3.Distance(camera.transform.position, position);
	}

	/// <summary>
	/// True when the two points are further apart on the screen vertically than horizontally.
	/// </summary>
	public static bool IsVerticalBiggerBetweenPoints(Vector3 a, Vector3 b)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return Mathf.Abs(a.y - b.y) > Mathf.Abs(a.x - b.x);
		Vector3 screenA = camera.WorldToScreenPoint(a);
		Vector3 screenB = camera.WorldToScreenPoint(b);
		return Mathf.Abs(screenA.y - screenB.y) > Mathf.Abs(screenA.x - screenB.x);
	}

	/// <summary>
	/// Point of the line (point, orientation) closest to the ray under the mouse.
	/// </summary>
	public static Vector3 GetProjectionPointOnOrientationFromMousePosition(Vector3 point, Vector3 orientation)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return point;
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		Vector3 onLine;
		Vector3 onRay;
		if (ClosestPointsOnTwoLines(out onLine, out onRay, point, orientation, ray.origin, ray.direction))
			return onLine;
		return point;
	}

	#endregion
}
