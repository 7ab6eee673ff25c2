/*
 * Each public method sends one server request through Ws_ServerListener.serverHandle and handles
 * the reply in a completion lambda that first tests the result code with SessionManager.isOK. On
 * success the response is copied into Account state (relationship manager, catalog data, pet
 * inventory and equipped pets, season event list, survey flag), and then the optional callback
 * runs. On failure the code and the retry delegate go to SessionManager's requestErrorAction, and
 * the caller's callback is not invoked. RequestPetList adds the response's pets before it looks up
 * their skills, so that those skills can find their pets.
 */
using Rs2.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        public void FetchRelationships(Action callback)
        {
            Ws_ServerListener.serverHandle.FetchRelationships((requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode) == true)
                {
                    if (value != null && value.list != null)
                    {
                        // Collects each relationship code once, so a code repeated in the list is
                        // passed once; for example, codes 3, 3, 5 become the set {3, 5}.
                        var callBackRequireRelationshipCodes = new HashSet<DataCode.Value>();

                        for (int i = 0, len = value.list.Count; i < len; i++)
                        {
                            var requireRelationshipCode = (DataCode.Value)value.list[i].relationshipCode;

                            if (callBackRequireRelationshipCodes.Contains(requireRelationshipCode) == false)
                            {
                                callBackRequireRelationshipCodes.Add(requireRelationshipCode);
                            }
                        }

                        // Only runs when the response and its list are present.
                        relationshipMgr.initRelationships(callBackRequireRelationshipCodes);
                    }

                    // Runs even when the response or its list was null, so activatable state is
                    // re-evaluated without any newly initialised codes.
                    relationshipMgr.checkAllRelationshipActivatable();

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        public void FetchCatalogData(Action callback)
        {
            Ws_ServerListener.serverHandle.FetchCatalogData((requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode) == true)
                {
                    // The received list is handed whole to updateCatalogData before the callback,
                    // so the callback sees the updated catalog.
                    updateCatalogData(value.list);
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }
        public void RequestPetList(Action callback)
        {
            Ws_ServerListener.serverHandle.RequestPetList((requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode) == true)
                {
                    // Every pet in the response is added to the inventory first, whether or not it
                    // occupies a slot.
                    for (int i = 0; i < value.pet_list.Count; i++)
                    {
                        var pet = new PetData(value.pet_list[i]);

                        petInventory.addPet(pet);

                        // A slot of 0 or less leaves the pet unequipped, slot 1 makes it the main
                        // pet, and any other positive slot makes it the sub pet. With slots 1, 2,
                        // 0 the first pet becomes main, the second sub, and the third stays only
                        // in the inventory. If two pets share a sub slot, the later one wins.
                        if (value.pet_list[i].slot > 0)
                        {
                            if (value.pet_list[i].slot == 1)
                            {
                                mainPet = pet;
                            }
                            else
                            {
                                subPet = pet;
                            }
                        }
                    }

                    for (int i = 0; i < value.skills.Count; i++)
                    {
                        PetData pet;

                        // A skill whose petId has no pet in the inventory is skipped.
                        pet = petInventory.getPetByPetId(value.skills[i].petId);

                        if (pet != null)
                        {
                            pet.setPassiveSkill(value.skills[i]);
                        }
                    }

                    // The respawn happens only when a SquareManager already exists, so displayed
                    // pets pick up the new list.
                    if (MonoSingleton<SquareManager>.hasInstance())
                    {
                        MonoSingleton<SquareManager>.instance.respawnPets();
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }


        public void FetchSeasonEventCommonList(Action callback)
        {
            Ws_ServerListener.serverHandle.FetchSeasonEventCommonList((requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode) == true)
                {
                    // Replaces the stored season event list with the response list instead of
                    // merging into it.
                    seasonEventInfo = value.list;

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        public void Rs_SaveSurveyReplyResult(Action callback)
        {
            Rs.Ws_ServerListener.serverHandle.Rs_SaveSurveyReplyResult((requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode) == true)
                {
                    // A result of 1 clears shouldCBTSurvey, and any other value sets it.
                    shouldCBTSurvey = result.result == 1 ? false : true;

                    if (callback != null) callback();
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }
    }
}
