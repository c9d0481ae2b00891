/*
 * Declares a two-way conversion between an implementing object and a JsonObject.
 */
namespace PelviVio
{
	public interface IJsonSerializable
	{
		void FromJsonObject(JsonObject obj);
		JsonObject ToJsonObject();
	}
}
