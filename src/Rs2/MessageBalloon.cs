/*
 * Balloon widget that sizes its background sprite around the label's printed text, using padding
 * and a wrap width recorded in Awake.
 */
using UnityEngine;

namespace Rs2
{
	public class MessageBalloon : MonoBehaviour {
		
		public UISprite messageBalloon;
		public UISprite messageBalloonTail;
		public UILabel statusMessage;
		
		private int offset;
		private int maxWidth;
		
		void Awake () {
			// The padding is added to both dimensions. For example, a balloon height of 40 with a
			// font size of 24 gives 16.
			offset = messageBalloon.height - statusMessage.fontSize;
			maxWidth = statusMessage.width;
		}
		
		/// <summary>
		/// Sets the message.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		public void setMessage(string message)
		{
			statusMessage.width = maxWidth;
			statusMessage.text = message;
			
			Vector2 size = statusMessage.printedSize;
			
			// A printed height above one font size means the text wrapped onto several lines, so
			// it is left-aligned.
			if(size.y > statusMessage.fontSize)
				statusMessage.alignment = NGUIText.Alignment.Left;
			else
				statusMessage.alignment = NGUIText.Alignment.Center;
			
			statusMessage.width = (int) statusMessage.printedSize.x;
			messageBalloon.width = (int) statusMessage.printedSize.x + offset;
			messageBalloon.height = (int) statusMessage.printedSize.y + offset;
		}
	}
}
