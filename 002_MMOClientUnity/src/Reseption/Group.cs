/*
 * Tracks a party in a fixed table of five member slots, with the creating account placed in the
 * first slot. The only other change comes through ProcessRcEvent. It reads a command and an
 * account id from a server message and then joins, removes or flips the ready flag of one member.
 * Free slots are null, and exits leave gaps instead of shifting the other members. Slot order is
 * therefore the order in which slots were filled, not a packed list. Messages that match no
 * member, or that carry a state outside the four member commands, change nothing.
 */
using MMO.Common.NetData;

namespace MMO.Client.Unity.Reseption
{
    public class Group
    {
        public MemberInfo[] Members { get { return m_arMembers; } }
        /// <summary>
        /// Exactly five slots. A later join reuses the first gap, so it can land in front of
        /// members who joined earlier.
        /// </summary>
        private MemberInfo[] m_arMembers = new MemberInfo[5];

        public Group(int iAccId, string strName)
        {
            m_arMembers[0] = new MemberInfo() { accountId = iAccId, name = strName };
        }

        public void ProcessRcEvent(Rc2Cl_ChangeGroupState data)
        {
            // m_state values beyond NoReady, such as State.LOADING, match no case and leave the
            // table untouched.
            switch ((EGroupStateCommand)(data.m_state))
            {
                case EGroupStateCommand.Join:
                    {
                        // Takes the first null slot. When all five are filled the join is dropped
                        // silently. An account that is already present gains a second entry.
                        for (int i = 0; i < m_arMembers.Length; ++i)
                        {
                            if (null == m_arMembers[i])
                            {
                                m_arMembers[i] = new MemberInfo() { accountId = data.m_accId, name = data.m_name };
                                break;
                            }
                        }
                        break;
                    }
                case EGroupStateCommand.Exit:
                    {
                        // Clears only the first slot whose account id matches. An unknown id is
                        // ignored.
                        for (int i = 0; i < m_arMembers.Length; ++i)
                        {
                            if (null != m_arMembers[i] && m_arMembers[i].accountId == data.m_accId)
                            {
                                m_arMembers[i] = null;
                                break;
                            }
                        }
                        break;
                    }
                case EGroupStateCommand.Ready:
                    {
                        // Sets the flag on the first matching member only. The flag is not reset
                        // when that slot is later reused, because a join always creates a new
                        // MemberInfo.
                        for (int i = 0; i < m_arMembers.Length; ++i)
                        {
                            if (null != m_arMembers[i] && m_arMembers[i].accountId == data.m_accId)
                            {
                                m_arMembers[i].ready = true;
                                break;
                            }
                        }
                        break;
                    }
                case EGroupStateCommand.NoReady:
                    {
                        for (int i = 0; i < m_arMembers.Length; ++i)
                        {
                            if (null != m_arMembers[i] && m_arMembers[i].accountId == data.m_accId)
                            {
                                m_arMembers[i].ready = false;
                                break;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Group-wide states sent in Rc2Cl_ChangeGroupState.m_state after the member commands.
        /// </summary>
        public enum State
        {
            LOADING = EGroupStateCommand.NoReady + 1
        }

        public class MemberInfo
        {
            public int accountId;
            public string name;
            /// <summary>
            /// Starts false and changes only through the Ready and NoReady commands.
            /// </summary>
            public bool ready = false;
        }
    }
}
