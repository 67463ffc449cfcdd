-- Stand-in for the MedicalCabinet database.
CREATE TABLE Users (LoginName nvarchar(50) NOT NULL, DoctorIndex int NOT NULL, UserType int NOT NULL);
INSERT INTO Users VALUES ('rossi', 1, 1), ('segreteria', 0, 0), ('admin', 0, 2), ('bianchi', 2, 1);
