-- stand-in sample data for the host CRM's address database
INSERT INTO ADDRESSES (Company, Briefanrede, Vorname, Nachname, Ort, EMail1, EMail2, Newsletter) VALUES
  ('Muster GmbH', 'Sehr geehrter Herr Muster', 'Max', 'Muster', 'Berlin', 'max.muster@example.com', 'max@example.org', 'Ja'),
  ('Beispiel AG', 'Sehr geehrte Frau Beispiel', 'Erika', 'Beispiel', 'Köln', 'erika.beispiel@example.com', NULL, 'Ja'),
  ('Probe KG', 'Sehr geehrter Herr Probe', 'Paul', 'Probe', 'Hamburg', NULL, 'paul.probe@example.org', 'Ja'),
  ('Test OHG', 'Sehr geehrte Frau Test', 'Tina', 'Test', 'München', 'tina.test@example.com', NULL, 'Nein');
INSERT INTO KEYWORDS (TEXT) VALUES ('Kunde'), ('Interessent');
INSERT INTO ADDRESS_KEYWORDS VALUES (1, 1), (2, 2), (4, 1);
INSERT INTO CONTACTS (SUPERID, ART, NOTES0, CREATEDBY) VALUES (1, 'TE', 'Erstkontakt am Telefon', 'ADM');
