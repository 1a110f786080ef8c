using log4net.ObjectRenderer;

namespace log4net.ObjectRenderer
{
	/// <summary>
	/// Used to render a byte array to a string.
	/// This was taken from the cvs head at logging.apache.org and add compatibility for NETCF
	/// </summary>
	public class ByteArrayRenderer : IObjectRenderer
	{
		///<summary>
		///Render the array argument into a string
		///</summary>
		///<param name="rendererMap">The map containing the object renderers.</param>
		///<param name="obj">The array to render.</param>
		///<returns>The string representation of the array.</returns>
		public string DoRender(RendererMap rendererMap, object obj) {
			// A non-byte-array argument throws InvalidCastException here, and a null one throws
			// NullReferenceException on Length.
			byte[] bytes = (byte[]) obj;
			// Bytes above 127 are not ASCII and decode as '?'.
			return System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
		}

		///<summary>
		///Render the array argument into the writer
		///</summary>
		public void RenderObject(RendererMap rendererMap, object obj, System.IO.TextWriter writer) {
			writer.Write(DoRender(rendererMap, obj));
		}
	}
}
