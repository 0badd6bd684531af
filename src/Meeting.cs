/*
 * Meeting record between the current user and another user, sent to and read from the server as
 * JSON by MeetingRestService.
 */
using System;

namespace App1
{
	public class Meeting
	{
		public long id { get; set; }

        public int conferenceId { get; set; }

        public long currentUserId { get; set; }

		public long secondUserId { get; set; }

		public DateTime meetingDate { get; set; }

		/// <summary>
		/// currentUserId comes from the static User.id and meetingDate from the UTC clock at
		/// construction, and id stays 0.
		/// </summary>
		public Meeting(int confId,long secUId)
		{
            conferenceId = confId;
		    currentUserId = User.id;
			secondUserId = secUId;
			meetingDate = DateTime.UtcNow;
		}
	}
}
