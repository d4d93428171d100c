/*
 * Turns a UILabel's text into text with inline sprites. Each five-character "@e" code, "@e" plus a
 * three-character sprite name, becomes a child UISprite. The code's characters are replaced by
 * enough spaces to fit the sprite, and newlines are added when the sprite needs a wrap or is
 * taller than a line. SetText drives the whole flow. ShowEmotionLabel sizes the label, then
 * CutAndShowEmotionLabel walks the codes one at a time. Each pass re-lays out the label through
 * UpdateCharacterPosition, and the sprite is placed at the measured position of its first blank.
 */
using UnityEngine;
using System.Collections.Generic;

public class RichText : UILabel
{
	[SerializeField, HideInInspector]
	UIAtlas mAtlas;
	[SerializeField, HideInInspector]
	int maxWidth;
	[SerializeField, HideInInspector]
	bool mAutoWidth;

	[SerializeField,HideInInspector]
	bool isRight = true;

	/// <summary>
	/// One entry per sprite code, holding its span in the text, its placed position and the sprite
	/// object created for it.
	/// </summary>
	class EmotionData
	{
		public int start_index;
		public int end_index;
		public int line_index;
		public Vector3 pos;
		public string sprite_name;
		public GameObject go;
	}

	string m_newEmotionText = string.Empty;
	List<EmotionData> m_spriteList = new List<EmotionData>();

	/// <summary>
	/// How many extra lines the previous sprite added, and the text index it was placed at.
	/// GenCarriageReturn uses these so that two sprites on one line don't both add lines. SetText
	/// resets them.
	/// </summary>
	int lastScale = 1;
	int lastIndex;

	public new UIAtlas atlas
	{
		get
		{
			return mAtlas;
		}
		set
		{
			// Assigning the same atlas does nothing; a new one first removes the label from its
			// panel.
			if (mAtlas != value)
			{
				RemoveFromPanel();
				mAtlas = value;
			}
		}
	}

	public void SetText(string str)
	{
		if (mAutoWidth)
			overflowMethod = Overflow.ResizeFreely;

		// remove sprite before
		UISprite[] sprites = this.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < sprites.Length; i++)
			Destroy(sprites[i].gameObject);

		m_spriteList.Clear();
		lastScale = 1;
		lastIndex = 0;

		text = str;
		ShowEmotionLabel();

		if (mAutoWidth)
		{
			// When the auto-sized label has grown to maxWidth and is right-aligned, it is shifted
			// left by maxWidth.
			if (maxWidth > 0 && width >= maxWidth && isRight)
				transform.localPosition = new Vector3(-maxWidth, 0, 0);
			else 
				transform.localPosition = Vector3.zero;
		}
	}

	[ContextMenu("Execute")]
	void ShowEmotionLabel()
	{
		if (mAutoWidth)
		{
			// Labels near the limit are fixed to maxWidth and grow downward. For example, with
			// maxWidth 300, a width of 280 is over 270, so the width becomes 300. Narrower labels
			// resize freely and pivot to the side set by isRight.
			if (maxWidth > 0 && width > maxWidth - 30)
			{
				overflowMethod = Overflow.ResizeHeight;
				width = maxWidth;
				pivot = Pivot.TopLeft;
				UpdateNGUIText();
			}
			else
			{
				overflowMethod = Overflow.ResizeFreely;
                if (isRight)
                {
                    pivot = Pivot.TopRight;
                }
                else
                {
                    pivot = Pivot.TopLeft;
                }
				UpdateNGUIText();
			}
		}

		m_newEmotionText = string.Empty;
		
		CutAndShowEmotionLabel(text);

		// m_newEmotionText now holds the whole text, with every code turned into blanks and
		// newlines.
		text = m_newEmotionText;
		UpdateNGUIText();

		SortAllSprite();
	}

	void CutAndShowEmotionLabel(string str)
	{
		EmotionData emoData = GetEmotionData(str);
		
		if (emoData != null)
		{
			m_spriteList.Add(emoData);
			// The head ends just after the code, so GenBlankString sees the code as the head's
			// tail. After the head is rewritten, the untouched rest is appended. The call then
			// recurses on the combined text, where the handled code is gone, so the next "@e" is
			// found.
			string headString = str.Substring(0, emoData.end_index);
			string endString = str.Substring(emoData.end_index);

			GenEmotionLabel(emoData, headString);

			m_newEmotionText += endString;

			CutAndShowEmotionLabel(m_newEmotionText);
		}
		else
		{
			m_newEmotionText = str;
			return;
		}
	}

	void GenEmotionLabel(EmotionData emoData, string tramString)
	{
		GameObject go = CreateEmotionSprite(emoData);
		
		// The size is in label space, because the sprite's own scale is taken into account.
		float spriteWidth = go.GetComponent<UISprite>().width * go.transform.localScale.x;
		float spriteHeight = go.GetComponent<UISprite>().height * go.transform.localScale.y;
		
		Vector3 pos = CalcuEmotionSpritePosition(tramString, emoData.start_index, spriteWidth, spriteHeight);
		
		PlaceEmotionSprite(go, pos);
		
		m_spriteList[m_spriteList.Count - 1].go = go;
	}

	int GenCarriageReturn(BetterList<Vector3> vectList, BetterList<int> indexList, ref string str, int startIndex, float spriteHeight, bool isWrap)
	{   
		float scaledFontSize = fontSize * this.gameObject.transform.localScale.x;
		// Counts the extra lines the sprite needs beyond one. For example, a height of 45 with a
		// scaled font of 20 gives ceil(2.25) - 1 = 2.
		int count = Mathf.CeilToInt(spriteHeight / scaledFontSize) - 1;
		// On the same line as the previous sprite, only the lines beyond those already added are
		// inserted.
		if (CheckIfSameLine(vectList, indexList, startIndex, lastIndex))
		{
			if (lastScale < count)
			{
				count -= lastScale;
				lastScale = count + lastScale;
			}
			else
				count = 0;
		}
		else
		{
			lastScale = count;
		}
		
		lastIndex = startIndex;
		
		string cr = string.Empty;
		for (int x = 0; x < count; x++)
		{
			cr += '\n';
			lastIndex++;
		}
		// A sprite that didn't wrap but is tall gets one more newline, counted in the return value
		// and in lastScale.
		if (!isWrap && count > 0)
		{
			cr += '\n';
			count++;
			lastIndex++;
			lastScale++;
		}
		// The newlines go in just before the first character of the sprite's line, which pushes
		// the whole line down.
		str = str.Insert(FindLineFirstIndex(vectList, indexList, startIndex) - 1, cr);
		return count;
	}
	
	Vector3 CalcuEmotionSpritePosition(string str, int startIndex, float spriteWidth, float spriteHeight)
	{
        Vector3 pos = GenBlankString(str, startIndex, spriteWidth, spriteHeight);
		return pos;
	}
	
	Vector3 GenBlankString(string str, int startIndex, float spriteWidth, float spriteHeight)
	{
		int curIndex = startIndex;
		
		BetterList<Vector3> vertList;
		BetterList<int> indexList;
		
		// From startIndex the head holds only the code, so this is the code's five characters.
		string emotionCode = str.Substring(startIndex);
		
		int blankCount = CalculateBlankNeed(spriteWidth);
		str = str.Replace(emotionCode, GenBlank(blankCount));
		
		UpdateCharacterPosition(str, out vertList, out indexList);
		
		// If the first blank and the position after the blanks lie on different lines, a newline
		// is put before the blanks. curIndex is moved past it.
		bool isWrap = NeedWrap(vertList, indexList, startIndex, startIndex + blankCount);
		if (isWrap)
		{
			str = str.Insert(startIndex, "\n");
			curIndex++;
			
			UpdateCharacterPosition(str, out vertList, out indexList);
		}
		
		curIndex += GenCarriageReturn(vertList, indexList, ref str, curIndex, spriteHeight, isWrap);
		
		m_newEmotionText = str;
		
		UpdateCharacterPosition(str, out vertList, out indexList);
		
		// The line index is the count of y changes over the whole laid-out text, minus the lines
		// added for this sprite.
		m_spriteList[m_spriteList.Count - 1].line_index = CalcuLineIndex(vertList, indexList, startIndex) - lastScale;
		
		Vector3 posi;
		
		if (isWrap)
		{
			// After a wrap the sprite starts at the x of the first character and at the y of its
			// blank.
			posi = new Vector3(vertList[0].x, vertList[GetIndexFromIndices(curIndex, indexList)].y, vertList[0].z);
		}
		else
		{
			posi = vertList[GetIndexFromIndices(curIndex, indexList)];
		}
		
		return posi;
	}
	
	GameObject CreateEmotionSprite(EmotionData data)
	{
		GameObject go = new GameObject("(clone)emotion_sprite");		
		
		NGUITools.SetLayer(go, 23);
		
		go.transform.parent = this.gameObject.transform;
		
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = mAtlas;
		// Drawn one depth above the label so that it renders over the text.
		sprite.depth = this.gameObject.GetComponent<UILabel>().depth + 1;
		sprite.spriteName = data.sprite_name;
		sprite.MakePixelPerfect();
		sprite.pivot = Pivot.BottomLeft;
		
		// Dividing by the label's scale keeps the sprite at 0.9 of its pixel-perfect size whatever
		// the label's scale. A label scale of 2 gives a local scale of 0.45.
		float spriteScale = 0.9f / this.gameObject.transform.localScale.x;
		
		go.transform.localScale = new Vector3(spriteScale, spriteScale, spriteScale);
		
		// The sprite is kept off to the side until PlaceEmotionSprite moves it.
		go.transform.localPosition = new Vector3(1000, 1000, 0);
		
		return go;
	}
	
	void PlaceEmotionSprite(GameObject go, Vector3 position)
	{
		// Lowers the bottom-left pivot by half the scaled height, which centres the sprite on the
		// character's y.
		float yOffset = go.GetComponent<UISprite>().height * go.transform.localScale.y / 2;
		
		Vector3 vect = new Vector3(position.x, position.y - yOffset, position.z);
		go.transform.localPosition = vect;
		
		m_spriteList[m_spriteList.Count - 1].pos = vect;
	}
	
	EmotionData GetEmotionData(string text)
	{
		EmotionData data = null;
		
		int index = text.IndexOf("@e");
		
		// A code needs three characters after "@e". For example, "hi@e001!" gives start 2, name
		// "001" and end 7.
		if (index != -1 && index + 5 <= text.Length)
		{
			data = new EmotionData();
			data.start_index = index;
			data.sprite_name = text.Substring(index + 2, 3);
			data.end_index = index + 5;
		}
		
		return data;
	}
	
	int GetIndexFromIndices(int index, BetterList<int> list)
	{
		for (int i = 0; i < list.size; i++)
		{
			if (list[i] == index) return i;
		}
		// An index that isn't found gives 0, the first character's position.
		return 0;
	}
	
	int CalculateBlankNeed(float spriteWidth)
	{
		// Each blank counts as a fifth of the scaled font size. For example, a width of 36 with
		// font 20 at scale 1 needs ceil(36 / 4) = 9 blanks.
		int count = Mathf.CeilToInt(spriteWidth / (fontSize * this.gameObject.transform.localScale.x / 5));
		return count;
	}
	
	string GenBlank(int count)
	{
		string str = string.Empty;
		for (int i = 0; i < count; i++)
		{
			str += " ";
		}
		return str;
	}
	
	bool NeedWrap(BetterList<Vector3> vecList, BetterList<int> indicList, int startIndex, int endIndex)
	{
		int startPosition = GetIndexFromIndices(startIndex, indicList);
		int endPosition = GetIndexFromIndices(endIndex, indicList);
		
		Vector3 v1 = vecList[startPosition];
		
		if (v1.y == vecList[endPosition].y)
			return false;
		else
			return true;
	}
	
	bool CheckIfSameLine(BetterList<Vector3> vecList, BetterList<int> indicList, int firstIndex, int SecondIndex)
	{
		int firstPosition = GetIndexFromIndices(firstIndex, indicList);
		int secondPosition = GetIndexFromIndices(SecondIndex, indicList);
		
		Vector3 v1 = vecList[firstPosition];
		Vector3 v2 = vecList[secondPosition];
		
		if (v1.y == v2.y)
			return true;
		else
			return false;
	}
	
	int FindLineFirstIndex(BetterList<Vector3> vecList, BetterList<int> indicList, int index)
	{
		int pos = GetIndexFromIndices(index, indicList);
		
		// Walks back one character at a time while the y stays the same. Positions 0 and 1 give
		// index 1.
		if (pos > 1)
		{
			if (vecList[pos].y == vecList[pos - 1].y)
			{
				index = FindLineFirstIndex(vecList, indicList, index - 1);
			}
			else
			{
				return index;
			}
		}
		else
		{
			return 1;
		}
		
		return index;
	}
	
	int CalcuLineIndex(BetterList<Vector3> vecList, BetterList<int> indicList, int index)
	{
		int pos = GetIndexFromIndices(index, indicList);
		
		int line = 0;
		
		float lastYPosition = 0;
		
		for (int i = 0; i < vecList.size; i++)
		{
			if (lastYPosition != vecList[i].y)
			{
				line++;
				lastYPosition = vecList[i].y;
			}
		}
		
		return line;
	}
	
	bool CheckIfIsLineFirstCharacter(BetterList<Vector3> vecList, BetterList<int> indicList, int index)
	{
		int pos = GetIndexFromIndices(index, indicList);
		
		if (pos > 1)
		{
			if (vecList[pos].y == vecList[pos - 1].y)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// With a TopRight pivot the positions were measured from the right edge, so each sprite is
	/// shifted left by the label width.
	/// </summary>
	void SortAllSprite()
	{
		if (mAutoWidth)
		{
			for (int i = 0; i < m_spriteList.Count; i++)
			{
					if (pivot == Pivot.TopRight)
					{
						EmotionData data = m_spriteList[i];
						data.go.transform.localPosition = new Vector3(-width + data.pos.x, data.pos.y, data.pos.z);
					}
			}
		}
	}

    void UpdateCharacterPosition(string str, out BetterList<Vector3> verts, out BetterList<int> indices)
    {
        // This sets the label's text as a side effect, so every measurement changes what the label
        // shows until the final text is assigned.
        text = str;
        UpdateNGUIText();

        BetterList<Vector3> vert = new BetterList<Vector3>();
        BetterList<int> ind = new BetterList<int>();
        NGUIText.PrintApproximateCharacterPositions(str, vert, ind);
        verts = vert;
        indices = ind;
    }
}
