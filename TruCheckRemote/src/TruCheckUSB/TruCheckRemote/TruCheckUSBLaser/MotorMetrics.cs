namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	/// <summary>
	/// Motor limits and state. Units are inches, inches/s, inches/s² and mA, as the suffixes show.
	/// </summary>
	internal class MotorMetrics
	{
		public MotorMetrics()
		{
		}

		public bool m_bParked;
		public bool m_bMoving;

		public double m_avail_span_in;   // Length of head travel for entire scan
		/// <summary>
		/// Hardware limits can equal the travel ends, so code must not assume they lie strictly
		/// outside them.
		/// </summary>
		public double m_neg_hdw_limit_in;   // may be the same as eot!
		public double m_pos_hdw_limit_in;   // may be the same as bot!
		public double m_bot_pos_in;   // bottom, smaller, stage position
		public double m_eot_pos_in;   // top, larger, stage position

		public double m_cur_pos_in;  // roll up scale calibration keeps current

		/// <summary>
		/// Begin and end differ from scan to scan, so read them per scan and do not reuse fixed
		/// values.
		/// </summary>
		public double m_scan_pos_beg_in;  // actual scans are never the same size!
		public double m_scan_pos_end_in;  // actual scans are never the same size!
		public double m_scan_distance_in;

		public double m_min_vel_inpsec;
		public double m_max_vel_inpsec;
		public double m_tgt_vel_inpsec;  // compare to height/time of scheduled scan
		public double m_min_accel_inpsec2;   // enough to keep scan linear
		public double m_max_accel_inpsec2;   // peak current @ 17.5C
		public double m_tgt_accel_inpsec2;

		//Caluculated from diag scans
		public double m_max_motor_cur_mA;
		public double m_vel_motor_cur_mA;
		public double m_accel_motor_cur_mA;
		public double m_diag_beg_cur_mA;
		public double m_diag_end_cur_mA;
		public double m_diag_step_cur_mA;
	}
}
