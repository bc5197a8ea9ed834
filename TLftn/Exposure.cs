/*
 * Keeps a tag and an ordered ArrayList of Parameter objects for one exposure, counts how many of
 * them are left free for optimization, and writes or reads them as an "exposure" XML element whose
 * "parameter" children follow list order. Reading rebuilds the list from fresh default parameters
 * that each child element then updates.
 */
using System.Xml;
using System.Collections;

namespace TLftn
{
	/// <summary>
	///  Exposureのパラメータを記録しておくクラス
	///
	/// </summary> 
	public class Exposure
	{
		/// <summary>
		/// 場所名称
		/// </summary>
		public string tag;
		/// <summary>
		/// トラップ濃度などのパラメータが格納されている
		/// </summary>
		public ArrayList n0List;

		public Exposure()
		{
			n0List = new ArrayList();
		}

		public Exposure(int num)
		{
			n0List = new ArrayList();
			// Each slot gets its own new default Parameter, so changing one entry never changes
			// another.
			for(int i = 0; i < num; i++)
				n0List.Add(getDefaultExpParameter());
		}		
		
		/// <summary>
		/// デフォルトのトラップ濃度とその範囲などが
		/// 設定されているパラメータを返す。
		/// </summary>
		/// <returns>デフォルトのパラメータ</returns>
		public static Parameter getDefaultExpParameter()
		{
			return new Parameter(1.0e9, 1.0e+5, 1.0e+13, 1.0e3, 1.0e+15, true, "n0");
		}

		//最適化するのに必要なパラメータの個数を返す
		public int getUnknownsDimension()
		{
			int num = 0;
			for(int i = 0; i < n0List.Count; i++)
			{
				Parameter parameter;
				parameter = (Parameter)n0List[i];
				// Only non-fixed entries count: three entries with one of them fixed give 2.
				if(!parameter.isFixed)
					num++;
			}

			return num;
		}

		// 照射時のパラメータを順につなげた文字列を返す
		public override string ToString()
		{
			string result = "";
			for(int i = 0; i < n0List.Count; i++)
				result += n0List[i];
			return result;
		}

		/// <summary>
		/// TLの測定結果などを保存するxmlファイルの
		/// 一部になる照射時に関する情報についての
		/// XMLエレメントを返す関数
		/// </summary>
		/// <param name="doc">依存先のxmlドキュメント</param>
		/// <returns>照射時に関する情報についてのXMLエレメント</returns>
		public XmlElement ToXML(XmlDocument doc)
		{
			XmlElement exposureElement = doc.CreateElement("exposure");
			exposureElement.SetAttribute("tag", tag);
			for(int i = 0; i < n0List.Count; i++)
			{
				exposureElement.AppendChild(((Parameter)n0List[i]).ToXML(doc));
			}

			return exposureElement;
		}

		/// <summary>
		/// TLの測定結果などを保存するxmlファイルの
		/// 一部になる照射時に関する情報についての
		/// XMLエレメントから、照射時に関する
		/// 情報を再び取り出す関数
		/// </summary>
		/// <param name="exposureElement">依存先のxmlドキュメントのXMLエレメント</param>
		public void setFromXML(XmlElement exposureElement)
		{
			// Clearing first means a repeated load replaces the list instead of appending to it.
			n0List.Clear();
			XmlNodeList paramList;

			paramList = exposureElement.SelectNodes("parameter");

			tag = exposureElement.GetAttribute("tag");
			for(int i = 0; i < paramList.Count; i++)
			{
				Parameter parameter = getDefaultExpParameter();
				parameter.setParameter((XmlElement)paramList.Item(i));
				n0List.Add(parameter);
			}
		}

	}
}
