/*
 * Runs a friend-search dialog. The user types a nickname, and gevSearchFriends checks it before
 * reqSearchFriends asks SessionManager for a match. setRecommendFriend shows the result as the
 * only item in the grid. That item's propose event calls reqProposeFriend, which on success clears
 * the grid, records the request on Account and raises eventProposeFriend. searchedFriendInfo
 * carries the shown result from search to proposal.
 */
using UnityEngine;
using UnityEngine.UI;
using Rs2.Protocol;

namespace Rs2 {
    public class DialogFriendsSearch : MonoBehaviour {

        [SerializeField] GUIFriendsSearch guiLinker;
        
        public event System.Action eventProposeFriend;

        /// <summary>
        /// Set by setRecommendFriend and read by reqProposeFriend, so a proposal records whichever
        /// friend was last shown; it is null after enabling and after a successful proposal.
        /// </summary>
        FriendAccountInfo searchedFriendInfo = null;

        /// <summary>
        /// 친구리스트 초기화
        /// </summary>
        private void resetFriendScroll() {
            guiLinker.gridController.removeAllItem();
        }

        /// <summary>
        /// 추천친구의 데이터 설정 (검색된 친구)
        /// </summary>
        private void setRecommendFriend(FriendAccountInfo info) {
            var gridCtrl = guiLinker.gridController;
            searchedFriendInfo = info;
            // Clearing before adding keeps at most one result in the grid, so each search replaces
            // the previous item.
            resetFriendScroll();
            var item = createItem(gridCtrl);
            setFriendItemData(item);
        }

        /// <summary>
        /// 추천친구 요청
        /// </summary>
        private void getRecommendFriend(ulong id) {
        }


        /// <summary>
        /// 친구 아이템 생성
        /// </summary>
        private GameObject createItem(GridController gridCtrl) {
            var item = gridCtrl.addItem(true);

            var itemCtrl = item.GetComponent <DialogFriendsItem>();

            // The item's propose click is routed here, so the proposal and its bookkeeping run in
            // this dialog.
            itemCtrl.eventProposeFriend += reqProposeFriend;
            
            return item;
        }


        /// <summary>
        /// 추천 친구 데이터 설정
        /// </summary>
        private void setFriendItemData(GameObject item) {
            var itemCtrl = item.GetComponent<DialogFriendsItem>();
            itemCtrl.setData(searchedFriendInfo);
        }


        /// <summary>
        /// 활성화 될때 Ui 초기화
        /// </summary>
        public void OnEnable() {
            resetFriendScroll();
            guiLinker.inputName.value = string.Empty;
            searchedFriendInfo = null;
            
            // With the length check in gevSearchFriends, a searchable name is 2 to 8 characters
            // long.
            guiLinker.inputName.characterLimit = 8;
        }



        private void reqSearchFriends(string targetName) {

            SessionManager.instance.getFriendSearch(Account.instance.id, targetName, (requestResultCode, value, retryCallback) => {

                // On failure, requestErrorAction gets the retry callback, and the grid keeps its
                // previous contents.
                if (SessionManager.isOK(requestResultCode)) {
                    setRecommendFriend(value);
                } else {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }


        private void reqProposeFriend(ulong id)
        {
            var account = Account.instance;
            SessionManager.instance.requestFriend(Account.instance.id, id, (requestResultCode, value, retryCallback) => {

                if (SessionManager.isOK(requestResultCode)) {
                    resetFriendScroll();
                    // Records searchedFriendInfo, not the id argument, so it must be read here
                    // before it is set to null on the next line.
                    account.addFriendRequestListByMe(searchedFriendInfo);
                    searchedFriendInfo = null; //리스트에 추가해서 굳이 이미 표시 된것을 가질 필요는 없다.
                    eventProposeFriend();
                } else {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }


        /// <summary>
        /// 아이디로 친구 검색 Req
        /// </summary>
        public void gevSearchFriends() {
            string targetName = guiLinker.inputName.value;

            // For example, "a" has length 1, so it shows the message and sends no request.
            if (targetName.Length < 2) {
                CommonMessageBox.instance.showOk(L10n.getText("txt_msg_insert_limits"));  //닉네임 2글자 이상 입력해주세요.
                return;
            }
            // A result of 0 means the text equals the user's own nickname, so no search is sent.
            if(string.Compare(Account.instance.accountNick, targetName) == 0) {
                CommonMessageBox.instance.showOk(L10n.getText("txt_msg_friends_warning_search_self")); //자기 자신은 불러올 수 없습니다.
                return;
            }
            reqSearchFriends(targetName);
        }
    }
}
