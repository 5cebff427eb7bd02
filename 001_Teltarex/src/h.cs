/// <summary>
/// Computes the 32-bit FNV-1a hash of a string's UTF-16 chars; null yields zero.
/// </summary>
internal sealed class h
{
	internal static uint ComputeStringHash(string s)
	{
		uint num = 0U;
		if (s != null)
		{
			num = 2166136261U;
			for (int i = 0; i != s.Length; i++)
			{
				num = (((uint)s[i]) ^ num) * 16777619U;
			}
		}
		return num;
	}
}
