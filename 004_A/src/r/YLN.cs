/*
 * A License that carries a key string and a design-time flag. Dispose clears the key, so
 * LicenseKey and ToString then return null.
 */
using System.ComponentModel;
namespace r{
	sealed class YLN:License{
		string licenseKey;
		bool designTime;
		internal YLN(string key)
		{
			licenseKey=key;
		}
		public override void Dispose()
		{
			licenseKey=null;
		}
		public override string LicenseKey{
			get{
				return licenseKey;
			}
		}
		internal bool a(){
			return designTime;
		}
		internal void a(bool value){
			designTime=value;
		}
		public override string ToString()
		{
			return licenseKey;
		}
	}
}
