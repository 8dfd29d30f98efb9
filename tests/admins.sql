-- Admins the tests log in as; no action of the service creates admins.
INSERT INTO admins (full_name, user_name, password)
SELECT 'Test Admin', 'test_admin', 'secret' WHERE NOT EXISTS (SELECT 1 FROM admins WHERE user_name = 'test_admin');
INSERT INTO admins (full_name, user_name, password)
SELECT 'Reset Admin', 'reset_admin', 'secret' WHERE NOT EXISTS (SELECT 1 FROM admins WHERE user_name = 'reset_admin');
