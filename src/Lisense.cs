namespace PSTtoMBOXConverter
{
    // The licence read from the stored key by software_activation.
    public class Lisense
    {
        public string Product;
        public string Plan;
        public string email_id;
        public string machine_id;
        public string serial_no;
        public string start_date;
        public string expire_date;
        public string STATUS;
        public string signature;
    }
}
