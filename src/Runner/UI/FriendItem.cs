/*
 * One row of a friends leaderboard, showing rank, name, score and avatar for a single user.
 * SetInvitable turns the row into an invite row, showing the invite button in place of the score.
 * The row remembers which list view created it, so Dispose can ask that view to remove the row
 * from its grid.
 */
namespace Runner.UI
{
	using UnityEngine;
	using Runner.Social.CalvevelFacebook;
	
	public class FriendItem : MonoBehaviour
	{
		public UILabel numberLabel;
		public UILabel friendNameLabel;
		public UILabel scoreLabel;
		public UITexture avatar;
		public UserInfo userInfo = null;
		[HideInInspector]
		public string id;
		public GameObject meBackground;
		
		[HideInInspector]
		public bool isInvitable = false;
		public UIButton btnInvite;
		
		private FriendListView mView;
		private InvitableFriendListView imView;
		
		public void SetFilled(bool isFilled)
		{
			// A filled background alternates row shading in the list.
			meBackground.SetActive(isFilled);
		}
		
		public void SetInvitable(FriendListView view)
		{
			mView = view;
			isInvitable = true;
			btnInvite.gameObject.SetActive(true);
			scoreLabel.gameObject.SetActive(false);
		}
		
		public void SetInvitable(InvitableFriendListView view)
		{
			imView = view;
			isInvitable = true;
			btnInvite.gameObject.SetActive(true);
			scoreLabel.gameObject.SetActive(false);
		}
		
		public void SetNumber(int number)
		{
			// Rank is the number followed by a period; for example, 3 becomes "3.".
			numberLabel.text = number + ".";
		}
		
		public void SetName(string name)
		{
			friendNameLabel.text = name;
		}
		
		public void SetScore(int number)
		{
			scoreLabel.text = number.ToString();
		}
		
		public void SetLabelColor(Color color)
		{
			numberLabel.color = color;
			friendNameLabel.color = color;
			scoreLabel.color = color;
		}
		
		public void Dispose()
		{
			// Dispose destroys the avatar UITexture component rather than the row object, then
			// hands removal of the row to its owning view. mView is checked first.
			userInfo = null;
			
			Destroy(avatar);
			avatar = null;
			if (mView != null)
			{
				mView.RemoveInvitableFriend(this);
				mView = null;
			}
			else
			{
				imView.RemoveInvitableFriend(this);
				imView = null;
			}
		}
	}
}
